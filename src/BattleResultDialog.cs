public sealed partial class BattleResultDialog  : Mineria.GUI.UIDialog, Mineria.GUI.IHostedDialog, Mineria.GUI.IHostedDialogBackAction, System.IDisposable
{
	/// <summary>
	/// Stat ids listed in the bonus section of both columns, in this order. CreateBonusSection adds
	/// a row for an id only when either side has a positive value for it.
	/// </summary>
	public static int[] StatLabelIds = new int[]{85, 86, 79, 81, 83, 80, 82, 84, 15, 16, 17, 9, 11, 13, 10, 12, 14, 58, 59, 60, 52, 54, 56, 53, 55, 57};
	/// <summary>
	/// Extra ids listed only in the right column's bonus section. They appear only when the right
	/// side's own value is positive, and they never get compare markers.
	/// </summary>
	public static int[] ModifierIds = new int[]{31, 32, 33};
	/// <summary>
	/// context, report and lordId are stored by _InitializeDialog and read again by RefreshSummary
	/// and SetSummary each time the dialog is shown.
	/// </summary>
	private BattleContext context;
	private BattleReport2 report;
	private string lordId;
	private UnityEngine.GameObject panel;
	private UnityEngine.GameObject leftColumn;
	private UnityEngine.GameObject rightColumn;
	private UnityEngine.GameObject messagePanel;
	/// <summary>
	/// Every HeroCard built by the troop and hero sections is added here so that _DestroyDialog can
	/// dispose of it. The list is created in _InitializeDialog before any section is built.
	/// </summary>
	private System.Collections.Generic.List<HeroCard> heroCards;
	/// <summary>
	/// Horizontal offset currently applied to the summary grid, either 0 or 100. SetSummary moves
	/// the grid only by the difference from this value, so repeated calls do not add up.
	/// </summary>
	private int gridShift;

	public BattleResultDialog() {}

	public bool OnBack(Mineria.GUI.IHostingDialog host) {
		return true;
	}


	/// <summary>
	/// RefreshSummary sets the host title colour per outcome, and this resets it to white. With no
	/// next dialog the dialog is disposed. Otherwise it is only hidden, so GoBack can show it
	/// again.
	/// </summary>
	public void OnRemoved(Mineria.GUI.IHostingDialog host, Mineria.GUI.IHostedDialog next) {
		host.TitleColor = UnityEngine.Color.white;
		if (next == null) {
			this.Dispose();
		}else {
			this.DialogObject.SetActive(false);
		}
	}

	public Mineria.GUI.UIDialog Dialog {
		get { return this; }
	}
	public Mineria.GUI.IHostedDialogBackAction BackAction {
		get { return this; }
	}
	/// <summary>
	/// The host title and colour were reset when this dialog was covered, so RefreshSummary
	/// rewrites them from the stored report.
	/// </summary>
	public Mineria.GUI.IHostedDialog GoBack(Mineria.GUI.IHostingDialog host, Mineria.GUI.IHostedDialog previous) {
		this.DialogObject.SetActive(true);
		this.RefreshSummary();
		return this;
	}
	public System.Type DialogType {
		get { return this.GetType(); }
	}

	/// <summary>
	/// Must run after every section is built, because the panel height depends on both columns.
	/// Example: a screen of 1080 by 1136 gives y = 494, width 1032, and height 240 plus the larger
	/// AnchorChildren result.
	/// </summary>
	private void UpdateLayout() {
		UnityEngine.Vector2 size = ScreenInfo.GetSize();
		UnityEngine.Vector3 position = this.panel.transform.localPosition;
		position.y = (size.y - 148f) / 2f;
		this.panel.transform.localPosition = position;
		UIWidget widget = this.panel.GetComponent<UIWidget>();
		widget.width = (int)((size.x - 48f));
		widget.height = 240 + System.Math.Max(this.AnchorChildren(this.leftColumn), this.AnchorChildren(this.rightColumn));
	}

	/// <summary>
	/// Stacks the column's children from the top in child order, anchoring each to the column at
	/// the running offset. Example: heights 200 and 150 get top/bottom pairs 0/-200 and -200/-350,
	/// and the return is 96 + 350 = 446.
	/// </summary>
	private int AnchorChildren(UnityEngine.GameObject column) {
		int offset = 0;
		for (int i = 0; i < column.transform.childCount; i++) {
			UIWidget widget = column.transform.GetChild(i).GetComponent<UIWidget>();
			widget.leftAnchor.target = column.transform;
			UIRect.AnchorPoint left = widget.leftAnchor;
			float leftRelative = 0f;
			int leftAbsolute;
			// A child whose name matches this looked-up string spans the full column width. Every
			// other child is inset 2 on each side.
			if (widget.name == MessageFactory.LookupString(1648894379)) {
				leftAbsolute = 0;
			}else {
				leftAbsolute = 2;
			}
			left.Set(leftRelative, (float)leftAbsolute);
			widget.rightAnchor.target = column.transform;
			UIRect.AnchorPoint right = widget.rightAnchor;
			float rightRelative = 1f;
			int rightAbsolute;
			if (widget.name == MessageFactory.LookupString(1648894379)) {
				rightAbsolute = 0;
			}else {
				rightAbsolute = -2;
			}
			right.Set(rightRelative, (float)rightAbsolute);
			widget.topAnchor.target = column.transform;
			widget.topAnchor.Set(1f, (float)offset);
			widget.bottomAnchor.target = column.transform;
			widget.bottomAnchor.Set(1f, (float)(offset - widget.height));
			// Depths are refreshed after anchoring each child, before the offset moves on to the
			// next one.
			DepthSorter.UpdateDepths(widget.gameObject);
			offset -= widget.height;
		}
		// offset is zero or negative here, so this is 96 plus the summed child heights.
		return 96 - offset;
	}

	/// <summary>
	/// Fills the summary labels. Negative values use one format string and non-negative values use
	/// a number format. The power label gets the bonus appended only when it is positive.
	/// </summary>
	private void SetSummary(long firstValue, long secondValue, long thirdValue, long powerValue, long powerBonus, long battlePoints) {
		UIScrollView scrollView = this.DialogObject.GetChild<UIScrollView>(MessageFactory.LookupString(1648915957), MessageFactory.LookupString(1648886767));
		scrollView.GetChild<UILabel>(MessageFactory.LookupString(1648915769), MessageFactory.LookupString(1648890882)).text = firstValue < 0 ? System.String.Format(MessageFactory.LookupString(1648946664), firstValue) : firstValue.ToString(MessageFactory.LookupString(1648886847));
		scrollView.GetChild<UILabel>(MessageFactory.LookupString(1648915665), MessageFactory.LookupString(1648890882)).text = secondValue < 0 ? System.String.Format(MessageFactory.LookupString(1648946664), secondValue) : secondValue.ToString(MessageFactory.LookupString(1648886847));
		scrollView.GetChild<UILabel>(MessageFactory.LookupString(1648915679), MessageFactory.LookupString(1648890882)).text = thirdValue < 0 ? System.String.Format(MessageFactory.LookupString(1648946664), thirdValue) : thirdValue.ToString(MessageFactory.LookupString(1648886847));
		UILabel powerLabel = scrollView.GetChild<UILabel>(MessageFactory.LookupString(1648915951), MessageFactory.LookupString(1648890882));
		powerLabel.text = powerValue < 0 ? System.String.Format(MessageFactory.LookupString(1648946664), powerValue) : powerValue.ToString(MessageFactory.LookupString(1648886847));
		if (powerBonus > 0L) {
			powerLabel.text += System.String.Format(MessageFactory.LookupString(1648946560), powerBonus);
		}
		int shift = 0;
		// The battle-points block is filled and activated only for positive points. The icon comes
		// from the report first, then from context.hzm, then from a default name.
		if (battlePoints > 0) {
			scrollView.GetChild<UILabel>(MessageFactory.LookupString(1648946618), MessageFactory.LookupString(1648890882)).text = battlePoints.ToString(MessageFactory.LookupString(1648886847));
			System.String iconName = MessageFactory.LookupString(1648946598);
			if (this.report != null && !(string.IsNullOrEmpty(this.report.BattlePointsIcon))) {
				iconName = this.report.BattlePointsIcon;
			}else {
				if (this.context != null && this.context.hzm != null && !(string.IsNullOrEmpty(this.context.hzm.BattlePointsIcon))) {
					iconName = this.context.hzm.BattlePointsIcon;
				}
			}
			scrollView.GetChild<UISprite>(MessageFactory.LookupString(1648946618), MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648891477)).spriteName = iconName;
			scrollView.GetChild(MessageFactory.LookupString(1648946618)).SetActive(true);
			scrollView.GetChild<UIGrid>(MessageFactory.LookupString(1648908474)).Reposition();
			// The 100 extra units of shift make room for the battle-points block that was just
			// activated.
			shift += 100;
		}
		scrollView.ResetPosition();
		// Example: a first call with points moves the grid by +100 and stores 100. A later call
		// without points moves it by -100 and stores 0.
		if (shift != this.gridShift) {
			scrollView.GetChild(MessageFactory.LookupString(1648908474)).transform.localPosition += new UnityEngine.Vector3((float)(shift - this.gridShift), 0f, 0f);
			this.gridShift = shift;
		}
	}

	/// <summary>
	/// Builds one location row. CellSelection keeps both cells so that the click handlers set below
	/// act on the cells this row shows.
	/// </summary>
	private UnityEngine.GameObject CreateLocationEntry(UnityEngine.GameObject parent, ServiceHub.Model.MapCell cell, ServiceHub.Model.MapCell otherCell) {
		CellSelection selection = new CellSelection();
		selection.Cell = cell;
		selection.OtherCell = otherCell;
		UnityEngine.GameObject entry = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648946527), parent);
		UILabel coordsLabel = entry.GetChild<UILabel>(MessageFactory.LookupString(1648938410));
		coordsLabel.text = MessageFactory.LookupString(1648946528) + selection.Cell.Coords + MessageFactory.LookupString(1648946453);
		MineriaExtensions.GetEventListener(coordsLabel, MessageFactory.LookupString(1648886657)).onClick = selection.OnCellClick;
		// The second coordinates link appears only when a second cell is given. Of the two calls,
		// only the left column's call passes one.
		if (selection.OtherCell != null) {
			entry.GetChild(MessageFactory.LookupString(1648938306)).SetActive(true);
			coordsLabel = entry.GetChild<UILabel>(MessageFactory.LookupString(1648946432));
			coordsLabel.text = Localization.Get(MessageFactory.LookupString(1648946482)) + MessageFactory.LookupString(1648946468) + selection.OtherCell.Coords + MessageFactory.LookupString(1648946453);
			MineriaExtensions.GetEventListener(coordsLabel, MessageFactory.LookupString(1648886657)).onClick = selection.OnOtherCellClick;
		}
		LordEntryView lordView = new LordEntryView(entry.GetChild(MessageFactory.LookupString(1648894841)));
		lordView.SetLord(selection.Cell.Lord);
		// Portrait choice: an owned cell shows the lord's portrait and is clickable. An unowned
		// cell with an npcIcon shows that icon and the cell name. Any other cell gets a default
		// prefab.
		if (selection.Cell.HasOwner) {
			entry.GetChild<Mineria.GUI.UIPrefabLoader>(MessageFactory.LookupString(1648894827)).Prefab = selection.Cell.Lord.PortraitPrefab;
			MineriaExtensions.GetEventListener(entry, MessageFactory.LookupString(1648894827)).onClick = selection.OnLordClick;
		}else {
			if (!(string.IsNullOrEmpty(selection.Cell.Info.npcIcon))) {
				entry.GetChild<Mineria.GUI.UIPrefabLoader>(MessageFactory.LookupString(1648894827)).Prefab = selection.Cell.Info.npcIcon;
				entry.GetChild<UILabel>(MessageFactory.LookupString(1648912409)).text = selection.Cell.Name;
			}else {
				entry.GetChild<Mineria.GUI.UIPrefabLoader>(MessageFactory.LookupString(1648894827)).Prefab = MessageFactory.LookupString(1648946392);
			}
		}
		return entry;
	}

	private UnityEngine.GameObject CreateEmptyEntry(UnityEngine.GameObject parent) {
		return PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648946310), parent);
	}

	/// <summary>
	/// Main troop row: title, colour and empty text differ from the extra-troops row, and its cards
	/// are not highlighted.
	/// </summary>
	private UnityEngine.GameObject CreateTroopsSection(UnityEngine.GameObject parent, ServiceHub.Model.Troop[] troops, IGridSource gridSource, bool showRevive) {
		return this.CreateTroopsSection(parent, troops, gridSource, Localization.Get(MessageFactory.LookupString(1648946346)), DialogHelper.GetOrangeColor(), Localization.Get(MessageFactory.LookupString(1648946247)), showRevive, false);
	}

	/// <summary>
	/// Extra-troops row: amber title, highlighted cards, and no revive button.
	/// </summary>
	private UnityEngine.GameObject CreateExtraTroopsSection(UnityEngine.GameObject parent, ServiceHub.Model.Troop[] troops, IGridSource gridSource) {
		return this.CreateTroopsSection(parent, troops, gridSource, Localization.Get(MessageFactory.LookupString(1648946277)), DialogHelper.GetAmberColor(), Localization.Get(MessageFactory.LookupString(1648946177)), false, true);
	}

	private void OnReviveClicked(UnityEngine.GameObject sender) {
	}

	/// <summary>
	/// titleFormat receives the total unit count. A null troops array leaves the count at 0, so the
	/// empty label is shown and troops is never indexed.
	/// </summary>
	private UnityEngine.GameObject CreateTroopsSection(UnityEngine.GameObject parent, ServiceHub.Model.Troop[] troops, IGridSource gridSource, string titleFormat, UnityEngine.Color titleColor, string emptyText, bool showRevive, bool cardFlag) {
		showRevive = false;
		long unitCount = 0L;
		if (troops != null) {
			unitCount = ServiceHub.Model.Troop.CalculateUnitCount(troops);
		}
		UnityEngine.GameObject section = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648946238), parent);
		if (unitCount > 0L && showRevive) {
			UnityEngine.GameObject reviveButton = section.GetChild(MessageFactory.LookupString(1648894734));
			reviveButton.SetActive(true);
			MineriaExtensions.GetEventListener(reviveButton).onClick = this.OnReviveClicked;
		}
		UILabel titleLabel = section.GetChild<UILabel>(MessageFactory.LookupString(1648890882));
		titleLabel.text = System.String.Format(titleFormat, unitCount);
		titleLabel.color = titleColor;
		if (unitCount > 0L) {
			// Cards are laid out 180 apart starting at x = 100. Example: a screen 1080 wide gives
			// columnWidth = 1032/2 - 12 = 504, a wrap threshold of 404, and two cards per row (x =
			// 100, 280, then 460 > 404 wraps).
			int columnWidth = (int)(((ScreenInfo.GetSize().x - 48f) / 2f - 12f));
			int x = 100;
			int y = -154;
			for (int i = 0; i < troops.Length; i++) {
				// Troops with a zero amount get no card and do not advance x.
				if (troops[i].Amount > 0L) {
					HeroCard card = new HeroCard(section, gridSource);
					card.SetShowStats(false);
					card.GetWidget().width = 160;
					card.GetWidget().height = 160;
					card.SetTroop(troops[i]);
					card.UIObject.transform.localPosition = new UnityEngine.Vector3((float)x, (float)y, 0f);
					card.SetHighlighted(cardFlag);
					x += 180;
					// A wrap is only considered while more troops follow the current one, so a
					// full last row does not add an empty row.
					if (i + 1 < troops.Length) {
						if (x > columnWidth - 90 - 10) {
							x = 100;
							y -= 180;
						}else {
							if (showRevive && (y == -154) && x > columnWidth - 90 - 10 - 246) {
								x = 100;
								y -= 180;
							}
						}
					}
					this.heroCards.Add(card);
				}
			}
			UIWidget widget = section.GetComponent<UIWidget>();
			// y is the top row's -154 minus 180 for each wrap. One row gives a height of 268, and
			// two rows give 448.
			widget.height = 114 - y;
		}else {
			UILabel emptyLabel = section.GetChild<UILabel>(MessageFactory.LookupString(1648898427));
			emptyLabel.text = emptyText;
			emptyLabel.gameObject.SetActive(true);
		}
		return section;
	}

	/// <summary>
	/// bonuses and otherBonuses are the two sides' raw values. The section lists rows only if this
	/// side has some positive bonusIds value. Otherwise it shows its empty marker.
	/// </summary>
	private UnityEngine.GameObject CreateBonusSection(UnityEngine.GameObject parent, int[] bonusIds, int[] extraBonusIds, int[] bonuses, int[] otherBonuses, bool compare) {
		UnityEngine.GameObject section = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648947141), parent);
		if (bonuses != null && this.HasAnyBonus(bonusIds, bonuses)) {
			int y = -88;
			for (int i = 0; i < bonusIds.Length; i++) {
				float value = BonusCalculator.ReadFraction(bonusIds[i], bonuses);
				float otherValue = BonusCalculator.ReadFraction(bonusIds[i], otherBonuses);
				// Negative values are clamped to 0, both for display and for the comparison below.
				if (value < 0f) {
					value = 0f;
				}
				if (otherValue < 0f) {
					otherValue = 0f;
				}
				// A row is added when either side is positive. The two columns can therefore list
				// a stat even when only the opposing side has it.
				if (value > 0f || otherValue > 0f) {
					UnityEngine.GameObject row = this.CreateBonusRow(section);
					row.GetChild<UILabel>(MessageFactory.LookupString(1648912409)).text = System.String.Format(MessageFactory.LookupString(1648947176), BonusCalculator.FindById(bonusIds[i]).Name);
					UILabel valueLabel = row.GetChild<UILabel>(MessageFactory.LookupString(1648895112));
					valueLabel.gameObject.SetActive(true);
					// The fraction is shown multiplied by 100, so 0.15 is passed to the format as
					// 15.
					valueLabel.text = System.String.Format(MessageFactory.LookupString(1648943992), (value * 100f));
					// With compare on, one marker shows when this side is lower and another when
					// it is higher. Equal values show neither.
					if (compare) {
						if (value < otherValue) {
							row.GetChild(MessageFactory.LookupString(1648947092)).SetActive(true);
						}else {
							if (value > otherValue) {
								row.GetChild(MessageFactory.LookupString(1648947073)).SetActive(true);
							}
						}
					}
					row.transform.localPosition = new UnityEngine.Vector3(32f, (float)y, 0f);
					UIWidget rowWidget = row.GetComponent<UIWidget>();
					if (rowWidget != null) {
						// Anchors the row to the section: 32 in from the left, 48 in from the
						// right, 54 tall, starting at y.
						rowWidget.SetAnchor(section, 0f, 32, 1f, y - 54, 1f, -48, 1f, y);
						rowWidget.ResetAndUpdateAnchors();
					}
					y -= 54;
				}
			}
			if (extraBonusIds != null) {
				for (int i = 0; i < extraBonusIds.Length; i++) {
					float value = BonusCalculator.ReadFraction(extraBonusIds[i], bonuses);
					if (value > 0f) {
						UnityEngine.GameObject row = this.CreateBonusRow(section);
						row.GetChild<UILabel>(MessageFactory.LookupString(1648912409)).text = System.String.Format(MessageFactory.LookupString(1648947176), BonusCalculator.FindById(extraBonusIds[i]).Name);
						UILabel valueLabel = row.GetChild<UILabel>(MessageFactory.LookupString(1648895112));
						valueLabel.gameObject.SetActive(true);
						valueLabel.text = System.String.Format(MessageFactory.LookupString(1648943992), (value * 100f));
						row.transform.localPosition = new UnityEngine.Vector3(32f, (float)y, 0f);
						UIWidget rowWidget = row.GetComponent<UIWidget>();
						if (rowWidget != null) {
							rowWidget.SetAnchor(section, 0f, 32, 1f, y - 54, 1f, -48, 1f, y);
							rowWidget.ResetAndUpdateAnchors();
						}
						y -= 54;
					}
				}
			}
			UIWidget sectionWidget = section.GetComponent<UIWidget>();
			// Rows start at -88 and step 54. Example: three rows leave y = -250, giving a section
			// height of 274.
			sectionWidget.height = 24 - y;
		}else {
			section.GetChild(MessageFactory.LookupString(1648898427)).SetActive(true);
		}
		return section;
	}

	/// <summary>
	/// Shared by the bonus and building sections. Each row is 100 narrower than the section it is
	/// added to.
	/// </summary>
	private UnityEngine.GameObject CreateBonusRow(UnityEngine.GameObject section) {
		UnityEngine.GameObject row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648947080), section);
		UIWidget sectionWidget = section.GetComponent<UIWidget>();
		UIWidget rowWidget = row.GetComponent<UIWidget>();
		rowWidget.width = sectionWidget.width - 100;
		return row;
	}

	/// <summary>
	/// Shows the hero level and experience with a single hero card. Without a hero (or without
	/// cux), only the empty marker is shown, at a fixed height of 160.
	/// </summary>
	private UnityEngine.GameObject CreateHeroSection(UnityEngine.GameObject parent, ReportHero hero, IGridSource gridSource, bool showExperience) {
		UnityEngine.GameObject section = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648947027), parent);
		if (hero != null && hero.cux != null) {
			section.GetChild<UILabel>(MessageFactory.LookupString(1648912454)).text = Localization.Format(MessageFactory.LookupString(1648947060), hero.cux.Level);
			// When cva is 0, cuz is shown alone. Otherwise the format gets cuz minus cva together
			// with cva.
			if (hero.cva == 0L) {
				section.GetChild<UILabel>(MessageFactory.LookupString(1648899219)).text = Localization.Format(MessageFactory.LookupString(1648947052), hero.cuz);
			}else {
				section.GetChild<UILabel>(MessageFactory.LookupString(1648899219)).text = Localization.Format(MessageFactory.LookupString(1648946946), (hero.cuz - hero.cva), hero.cva);
			}
			// The experience label is filled either way and then hidden when showExperience is
			// false.
			if (!showExperience) {
				section.GetChild(MessageFactory.LookupString(1648899219)).SetActive(false);
			}
			HeroCard card = new HeroCard(section, gridSource);
			card.SetShowStats(false);
			card.SetLocked(false);
			card.SetDisabled(false);
			card.GetWidget().width = 160;
			card.GetWidget().height = 160;
			card.SetTroop(hero.cux);
			card.UIObject.transform.localPosition = new UnityEngine.Vector3(100f, -150f, 0f);
			this.heroCards.Add(card);
			UIWidget widget = section.GetComponent<UIWidget>();
			widget.height = 250;
		}else {
			section.GetChild(MessageFactory.LookupString(1648898427)).SetActive(true);
			section.GetChild(MessageFactory.LookupString(1648912454)).SetActive(false);
			section.GetChild(MessageFactory.LookupString(1648899219)).SetActive(false);
			UIWidget widget = section.GetComponent<UIWidget>();
			widget.height = 160;
		}
		return section;
	}

	/// <summary>
	/// Counts buildings whose Property lacks bit 4, splitting them by bit 2. The caller checks
	/// HasRegularBuildings first, so buildings is non-null here.
	/// </summary>
	private UnityEngine.GameObject CreateBuildingsSection(UnityEngine.GameObject parent, BuildingInfo[] buildings) {
		int flaggedCount = 0;
		int otherCount = 0;
		for (int i = 0; i < buildings.Length; i++) {
			if ((buildings[i].Property & 4) == 0) {
				if ((buildings[i].Property & 2) > 0) {
					flaggedCount++;
				}else {
					otherCount++;
				}
			}
		}
		UnityEngine.GameObject section = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648947141), parent);
		section.GetChild<UILabel>(MessageFactory.LookupString(1648895112)).color = DialogHelper.GetAmberColor();
		section.GetChild<UILocalize>(MessageFactory.LookupString(1648895112)).enabled = false;
		// The header shows the total of both counts, and the single row shows the two counts
		// separately.
		section.GetChild<UILabel>(MessageFactory.LookupString(1648895112)).text = TimeFormatter.Format(MessageFactory.LookupString(1648947006), (flaggedCount + otherCount));
		int y = -96;
		UnityEngine.GameObject row = this.CreateBonusRow(section);
		row.GetChild<UILabel>(MessageFactory.LookupString(1648912409)).text = TimeFormatter.Format(MessageFactory.LookupString(1648946908), flaggedCount, otherCount);
		row.transform.localPosition = new UnityEngine.Vector3(32f, (float)y, 0f);
		y -= 48;
		UIWidget widget = section.GetComponent<UIWidget>();
		// One 48-high row starting at -96 leaves y = -144, so the height is a fixed 152.
		widget.height = 8 - y;
		return section;
	}

	/// <summary>
	/// Counterpart of CreateBuildingsSection for buildings with bit 4 set. It also sums their nah
	/// values.
	/// </summary>
	private UnityEngine.GameObject CreateBuildingLossesSection(UnityEngine.GameObject parent, BuildingInfo[] buildings) {
		int i;
		int flaggedCount = 0;
		int otherCount = 0;
		long total = 0L;
		for (i = 0; i < buildings.Length; i++) {
			if ((buildings[i].Property & 4) > 0) {
				if ((buildings[i].Property & 2) > 0) {
					flaggedCount++;
				}else {
					otherCount++;
				}
				total += buildings[i].nah;
			}
		}
		UnityEngine.GameObject section = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648947141), parent);
		section.GetChild<UILabel>(MessageFactory.LookupString(1648895112)).color = DialogHelper.GetAmberColor();
		section.GetChild<UILocalize>(MessageFactory.LookupString(1648895112)).enabled = false;
		section.GetChild<UILabel>(MessageFactory.LookupString(1648895112)).text = TimeFormatter.Format(MessageFactory.LookupString(1648946942), (flaggedCount + otherCount));
		int y = -96;
		UnityEngine.GameObject row = this.CreateBonusRow(section);
		// The row gets flaggedCount and the negated nah total. otherCount appears only in the
		// header total.
		row.GetChild<UILabel>(MessageFactory.LookupString(1648912409)).text = TimeFormatter.Format(MessageFactory.LookupString(1648946842), flaggedCount, -total);
		row.transform.localPosition = new UnityEngine.Vector3(32f, (float)y, 0f);
		y -= 48;
		UIWidget widget = section.GetComponent<UIWidget>();
		widget.height = 8 - y;
		return section;
	}

	/// <summary>
	/// Stops at the first id with a positive value. An empty bonusIds array returns false.
	/// </summary>
	private bool HasAnyBonus(int[] bonusIds, int[] bonuses) {
		bool found = false;
		for (int i = 0; i < bonusIds.Length && !found; i++) {
			found = BonusCalculator.ReadFraction(bonusIds[i], bonuses) > 0f;
		}
		return found;
	}

	/// <summary>
	/// Both widgets take the larger height, so the two columns' rows start at the same offset when
	/// AnchorChildren stacks them. Example: 268 and 448 both become 448.
	/// </summary>
	private void MatchHeights(UnityEngine.GameObject left, UnityEngine.GameObject right) {
		UIWidget leftWidget = left.GetComponent<UIWidget>();
		UIWidget rightWidget = right.GetComponent<UIWidget>();
		leftWidget.height = rightWidget.height = System.Math.Max(leftWidget.height, rightWidget.height);
	}

	/// <summary>
	/// Bit 4 of Property splits buildings into the regular list here and the losses list in
	/// HasFlaggedBuildings. Null or empty arrays give false.
	/// </summary>
	private bool HasRegularBuildings(BuildingInfo[] buildings) {
		bool found = false;
		if (buildings != null && buildings.Length > 0) {
			for (int i = 0; i < buildings.Length; i++) {
				if ((buildings[i].Property & 4) == 0) {
					found = true;
					break;
				}
			}
		}
		return found;
	}

	private bool HasFlaggedBuildings(BuildingInfo[] buildings) {
		bool found = false;
		if (buildings != null && buildings.Length > 0) {
			for (int i = 0; i < buildings.Length; i++) {
				if ((buildings[i].Property & 4) > 0) {
					found = true;
					break;
				}
			}
		}
		return found;
	}

	/// <summary>
	/// A hero counts only when cux is present, because CreateHeroSection reads its level and card
	/// data from cux.
	/// </summary>
	private bool HasHero(ReportHero hero) {
		return ( (hero != null) && (hero.cux != null) );
	}

	/// <summary>
	/// Builds both columns row by row: locations, troops, extra troops, buildings, then heroes or
	/// building losses, then bonuses. Each pair goes through MatchHeights before UpdateLayout
	/// stacks the rows and RefreshSummary fills the header.
	/// </summary>
	private void _InitializeDialog(BattleReport2 battleReport, BattleContext battleContext, string viewerLordId) {
		this.context = battleContext;
		this.report = battleReport;
		this.lordId = viewerLordId;
		this.panel = this.DialogObject.GetChild(MessageFactory.LookupString(1648945608));
		this.leftColumn = this.panel.GetChild(MessageFactory.LookupString(1648946877));
		this.rightColumn = this.panel.GetChild(MessageFactory.LookupString(1648946858));
		this.messagePanel = this.panel.GetChild(MessageFactory.LookupString(1648946779));
		// A non-empty jkz shows the message panel. Both columns are then moved down to 310 below
		// the panel's top to make room for it.
		if (!(string.IsNullOrEmpty(this.report.jkz))) {
			this.messagePanel.SetActive(true);
			this.messagePanel.GetChild<UILabel>(MessageFactory.LookupString(1648886201)).text = this.report.jkz;
			this.leftColumn.GetComponent<UIWidget>().topAnchor.Set(1f, -310f);
			this.rightColumn.GetComponent<UIWidget>().topAnchor.Set(1f, -310f);
		}
		IGridSource leftSource = new ReportSideTroops(CurrencyList.Current, this.report.jkr);
		IGridSource rightSource = new ReportSideTroops(CurrencyList.Current, this.report.jks);
		// The list is created before any section, because the troop and hero sections add to it.
		this.heroCards = new System.Collections.Generic.List<HeroCard>();
		int targetX = 0;
		int targetY = 1;
		System.String targetCellId;
		// A missing jko or jkx falls back to the cell id at 0,0 on the current continent.
		if (string.IsNullOrEmpty(this.report.jko)) {
			targetCellId = ServiceHub.Model.MapCell.CreateMapCellID(Continent.Current.Code, 0, 0);
		}else {
			targetCellId = this.report.jko;
		}
		ServiceHub.Model.MapCell targetCell = ServiceHub.Model.MapCell.Create(targetX, targetY, targetCellId);
		targetCell.Lord = this.report.jkd;
		int originX = 0;
		int originY = 1;
		System.String originCellId;
		if (string.IsNullOrEmpty(this.report.jkx)) {
			originCellId = ServiceHub.Model.MapCell.CreateMapCellID(Continent.Current.Code, 0, 0);
		}else {
			originCellId = this.report.jkx;
		}
		ServiceHub.Model.MapCell originCell = ServiceHub.Model.MapCell.Create(originX, originY, originCellId);
		originCell.Lord = this.report.jkd;
		// Only the left entry gets a second cell, so only it shows the extra coordinates link. The
		// right entry uses jka as its cell.
		this.MatchHeights(this.CreateLocationEntry(this.leftColumn, originCell, targetCell), this.CreateLocationEntry(this.rightColumn, this.report.jka, (ServiceHub.Model.MapCell)null));
		// When IsAttacker holds for the viewer, jkm is shown as-is on the left and the right merges jkn
		// with jkw. Otherwise the merge is on the left. The extra-troops row appears only on the
		// unmerged side, with an empty filler opposite.
		if (this.report.IsAttacker(this.lordId)) {
			System.Collections.Generic.List<ServiceHub.Model.Troop> rightTroops = new System.Collections.Generic.List<ServiceHub.Model.Troop>();
			if (this.report.jkn != null) {
				rightTroops = ServiceHub.Model.Troop.CopyTroops(this.report.jkn);
			}
			if (this.report.jkw != null) {
				ServiceHub.Model.Troop.AddTroops(rightTroops, this.report.jkw);
			}
			this.MatchHeights(this.CreateTroopsSection(this.leftColumn, this.report.jkm, leftSource, (this.report.IsRevivable && this.context != null)), this.CreateTroopsSection(this.rightColumn, rightTroops.ToArray(), rightSource, false));
			// The extra-troops row appears only when jkv has units. The opposite column gets an
			// empty entry so both keep the same row count.
			if (ServiceHub.Model.Troop.CalculateUnitCount(this.report.jkv) > 0L) {
				this.MatchHeights(this.CreateExtraTroopsSection(this.leftColumn, this.report.jkv, leftSource), this.CreateEmptyEntry(this.rightColumn));
			}
		}else {
			System.Collections.Generic.List<ServiceHub.Model.Troop> leftTroops = new System.Collections.Generic.List<ServiceHub.Model.Troop>();
			if (this.report.jkm != null) {
				leftTroops = ServiceHub.Model.Troop.CopyTroops(this.report.jkm);
			}
			if (this.report.jkv != null) {
				ServiceHub.Model.Troop.AddTroops(leftTroops, this.report.jkv);
			}
			this.MatchHeights(this.CreateTroopsSection(this.leftColumn, leftTroops.ToArray(), leftSource, false), this.CreateTroopsSection(this.rightColumn, this.report.jkn, rightSource, (this.report.IsRevivable && this.context != null)));
			if (ServiceHub.Model.Troop.CalculateUnitCount(this.report.jkw) > 0L) {
				this.MatchHeights(this.CreateEmptyEntry(this.leftColumn), this.CreateExtraTroopsSection(this.rightColumn, this.report.jkw, rightSource));
			}
		}
		// The regular-buildings row always goes in the right column, with an empty filler on the
		// left.
		if (this.HasRegularBuildings(this.report.jkt)) {
			this.MatchHeights(this.CreateEmptyEntry(this.leftColumn), this.CreateBuildingsSection(this.rightColumn, this.report.jkt));
		}
		// This row is built when either hero is present or some building has bit 4 set. The left
		// side is always a hero section, which may be empty.
		if (this.HasHero(this.report.jla) || this.HasHero(this.report.jlb) || this.HasFlaggedBuildings(this.report.jkt)) {
			UnityEngine.GameObject leftEntry = this.CreateHeroSection(this.leftColumn, this.report.jla, leftSource, this.report.IsAttacker(this.lordId));
			UnityEngine.GameObject rightEntry;
			if (this.HasHero(this.report.jlb)) {
				// Experience is shown on the left when IsAttacker holds and on the right when it does
				// not.
				rightEntry = this.CreateHeroSection(this.rightColumn, this.report.jlb, rightSource, (!(this.report.IsAttacker(this.lordId))));
			}else {
				// Without a right-side hero, building losses take that slot when there are any.
				// Otherwise an empty hero section keeps the row aligned.
				if (this.HasFlaggedBuildings(this.report.jkt)) {
					rightEntry = this.CreateBuildingLossesSection(this.rightColumn, this.report.jkt);
				}else {
					rightEntry = this.CreateHeroSection(this.rightColumn, this.report.jlb, rightSource, (!(this.report.IsAttacker(this.lordId))));
				}
			}
			this.MatchHeights(leftEntry, rightEntry);
		}
		if (this.report.IsAttacker(this.lordId)) {
			// Only the right column lists ModifierIds. The compare markers go on the left column
			// when IsAttacker holds and on the right when it does not.
			this.MatchHeights(this.CreateBonusSection(this.leftColumn, StatLabelIds, (int[])null, this.report.jkr, this.report.jks, true), this.CreateBonusSection(this.rightColumn, StatLabelIds, ModifierIds, this.report.jks, this.report.jkr, false));
		}else {
			this.MatchHeights(this.CreateBonusSection(this.leftColumn, StatLabelIds, (int[])null, this.report.jkr, this.report.jks, false), this.CreateBonusSection(this.rightColumn, StatLabelIds, ModifierIds, this.report.jks, this.report.jkr, true));
		}
		// Layout runs last, because the panel height depends on every section's height.
		this.UpdateLayout();
		this.RefreshSummary();
	}

	/// <summary>
	/// Sets the host title text and colour from the viewer's outcome, then fills the summary in the
	/// order SetSummary expects.
	/// </summary>
	private void RefreshSummary() {
		_host.Title = BattleReport2.GetOutcomeText(this.report.GetOutcome(this.lordId));
		_host.TitleColor = BattleReport2.GetOutcomeColor(this.report.GetOutcome(this.lordId));
		if (this.report.IsAttacker(this.lordId)) {
			this.SetSummary(this.report.jkg, this.report.jkh, this.report.jki, this.report.jkc, (long)this.report.jky, (long)this.report.jld);
		}else {
			// For a viewer for whom IsAttacker does not hold, the first three values are negated,
			// so 500 is shown through the negative format as -500. That viewer gets jkj, no power
			// bonus, and jle points.
			this.SetSummary(this.report.jkg * -1L, this.report.jkh * -1L, this.report.jki * -1L, this.report.jkj, 0L, (long)this.report.jle);
		}
	}

	/// <summary>
	/// Hero cards are disposed before the base teardown runs. The null check covers a dialog
	/// destroyed before _InitializeDialog created the list.
	/// </summary>
	protected override void _DestroyDialog() {
		if (!object.ReferenceEquals(this.heroCards, null)) {
			for (int i = 0; i < this.heroCards.Count; i++) {
				PrefabUtils.DisposeObject(this.heroCards[i]);
			}
			this.heroCards.Clear();
		}
		base._DestroyDialog();
	}

	/// <summary>
	/// Each call opens a new red full-screen host for the dialog.
	/// </summary>
	public static BattleResultDialog ShowBattleResult(BattleReport2 report, BattleContext context, string lordId) {
		ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowRed();
		return BattleResultDialog.ShowBattleResultIn(host, report, context, lordId);
	}
	/// <summary>
	/// A null host is replaced by the first open FullScreenDialog, or by a new red one if none is
	/// open.
	/// </summary>
	public static BattleResultDialog ShowBattleResultIn(Mineria.GUI.IHostingDialog host, BattleReport2 report, BattleContext context, string lordId) {
		if (host == null) {
			host = Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof (ServiceHub.GUI.Dialog.FullScreenDialog)) as Mineria.GUI.IHostingDialog;
			if (host == null) {
				host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowRed();
			}
		}
		// The trailing report, context and lordId follow _InitializeDialog's parameter order.
		BattleResultDialog dialog = Mineria.GUI.UIDialog.CreateDialog<BattleResultDialog>(host, MessageFactory.LookupString(1648946759), report, context, lordId);
		host.HostDialog(dialog);
		return dialog;
	}

	private sealed partial class CellSelection {
		/// <summary>
		/// Cell and OtherCell are filled by CreateLocationEntry before the click handlers are
		/// attached.
		/// </summary>
		internal ServiceHub.Model.MapCell Cell;
		internal ServiceHub.Model.MapCell OtherCell;
	}
}
