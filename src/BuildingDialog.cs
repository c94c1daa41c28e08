/*
 * Builds a popup for one building, or for every damaged defense building in RepairAll mode, in one
 * of five modes. It stacks prefab rows under a background sprite and sizes and positions the
 * dialog to fit them. Initialization stores the mode and the city and building data, subscribes to
 * their change events, and calls RefreshData. RefreshData destroys the previous rows, builds the
 * rows for the current mode, and lays them out top-down with normalizeWidgetPosition. Later
 * property-change events rewrite values in place through RefreshResourceData, without rebuilding.
 * _DestroyDialog undoes the subscriptions and destroys the generated rows.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Mineria.Data;
using Mineria.GUI;
using UnityEngine;

public sealed partial class BuildingDialog : UIDialog {
	// Private variables
	private DialogMode d_type = DialogMode.Info;
	/// <summary>
	/// City data: the source of resource availability, stored amounts, troop figures and the
	/// building list. Initialization subscribes to it, and _DestroyDialog unsubscribes and nulls
	/// it.
	/// </summary>
	private SlotInfo al_data = null;
	/// <summary>
	/// Null in RepairAll mode, because that factory passes no building. Most row generators
	/// dereference it without a check, so they rely on being called only in the single-building
	/// modes.
	/// </summary>
	private Building bld_data = null;
	/// <summary>
	/// Parent of every generated top-level row. normalizeWidgetPosition recomputes its height from
	/// the rows in widget_holder.
	/// </summary>
	private UISprite background_sprite;
	/// <summary>
	/// Top-level rows in display order. The list order decides the vertical stacking in
	/// normalizeWidgetPosition, and removeAllWidgetInfo destroys exactly these objects.
	/// </summary>
	private List<UIWidget> widget_holder;
	/// <summary>
	/// Per-bonus rows created by generateBonusList. refreshAlmighty pairs them by index with
	/// getBonusEntries, and only fills them when both counts match.
	/// </summary>
	private List<GameObject> bonus_rows = new List<GameObject>();
	/// <summary>
	/// Almighty upgrade row kept so refreshAlmighty can restyle its button, requirement and status
	/// children. It stays null outside Almighty mode, which makes refreshAlmighty skip that part.
	/// </summary>
	private GameObject almighty_upgrade;
	/// <summary>
	/// Container of the almighty bonus list. refreshAlmighty tests it with Unity's object
	/// truthiness before adjusting its header, anchor and height.
	/// </summary>
	private GameObject bonus_list;

	#region Public Enum: DialogMode
	/// <summary>
	/// The mode picked by the static Create* factories. RefreshData switches on it, and several row
	/// builders use it to choose between current-only values and current-plus-delta values.
	/// </summary>
	public enum DialogMode {
		Info,
		Upgrade,
		Repair,
		RepairAll,
		Almighty,
	}
	#endregion

	#region Overrides
	/// <summary>
	/// Initialization
	/// </summary>
	protected void _InitializeDialog(DialogMode dialogType, SlotInfo playerCityData, Building buildingData, int index) {
		// Default
		_animation = AnimationType.None;
		// Fixed defaults for this dialog: no open animation, dismissed by tapping outside, and no
		// full-screen effect.
		_backgroundMode = BackgroundMode.LightDismiss;
		_fullScreenEffect = FullScreenEffect.Disabled;
		// Only a positive index overrides the light-dismiss layer. Zero or a negative index keeps
		// the base class default.
		if(index > 0) {
			_lightDismissLayer = index;
		}

		// Data
		d_type = dialogType;
		// playerCityData is dereferenced right away for the subscription, so a city must always be
		// supplied, even in RepairAll mode.
		al_data = playerCityData;
		bld_data = buildingData;
		al_data.PropertyChanged += PlayerData_px_PropertyChanged;

		// Other initialization
		background_sprite = MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648887588));
		widget_holder = new List<UIWidget>();
		// RepairAll passes no building, so that mode gets no building subscription and no info
		// button.
		if (bld_data != null) {
			bld_data.PropertyChanged += BuildingData_px_PropertyChanged;
			if(d_type != DialogMode.Almighty) {
				// Only categories 0, 2 and 6 show the info button, and building types 56, 57 and
				// 10 are excluded even within those categories. Any other category shows no
				// button.
				switch(bld_data.Info.Category) {
					case 0:
					case 2:
					case 6:
						long typeId = bld_data.BuildingTypeId;
						if (typeId != 56L && typeId != 57L && typeId != 10L) {
							ShowInfoButton();
						}
					break;
				}
			}
			else {
				// Almighty mode reuses the same button child, but wires it to the static max-level
				// explanation instead of the building description.
				ShowMaxLevelInfoButton();
			}
		}

		// Runs last, because row generation reads d_type, al_data, bld_data, background_sprite and
		// widget_holder, which all must be assigned first.
		RefreshData();
	}

	/// <summary>
	/// Activates the shared info button child and sets its click handler to show the building's
	/// name and description. This replaces any handler already assigned to that listener.
	/// </summary>
	private void ShowInfoButton() {
		GameObject infoButton = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648894984));
		infoButton.SetActive(true);
		MineriaExtensions.GetEventListener(infoButton).onClick = eventListnerInfo;
	}

	/// <summary>
	/// Same child object as ShowInfoButton, but with a static handler. Only one of the two runs
	/// during initialization, so the child never carries both handlers.
	/// </summary>
	private void ShowMaxLevelInfoButton() {
		GameObject infoButton = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648894984));
		infoButton.SetActive(true);
		UIEventListener listener = MineriaExtensions.GetEventListener(infoButton);
		listener.onClick = showMaxLevelInfo;
	}

	/// <summary>
	/// Unsubscribes before nulling the fields, so later events from the still-living data objects
	/// no longer reach this instance. It then destroys the rows that RefreshData created.
	/// </summary>
	protected override void _DestroyDialog() {
		if (al_data != null) {
			al_data.PropertyChanged -= PlayerData_px_PropertyChanged;
			al_data = null;
		}

		if (bld_data != null) {
			bld_data.PropertyChanged -= BuildingData_px_PropertyChanged;
			bld_data = null;
		}

		removeAllWidgetInfo();
	}

	private void PlayerData_px_PropertyChanged(object sender, PropertyChangedEventArgs e) {
		// Events can still arrive after disposal; the guard keeps them away from destroyed
		// widgets. RepairAll has no building, so no building rows to refresh. Only the listed
		// property name triggers a refresh.
		if (!_isDisposed && bld_data != null) {
			var propChangedArgs = new PropertyNameCollection(e);

			if (propChangedArgs.Contains(new object[] { MessageFactory.LookupString(1648947321) })) {
				// Updates values inside the existing rows. Unlike RefreshData, it does not
				// recreate widgets.
				RefreshResourceData();
			}
		}
	}

	private void BuildingData_px_PropertyChanged(object sender, PropertyChangedEventArgs e) {
		// Any one of the four listed property names is enough to trigger a refresh, and other
		// names are ignored. Unlike the city handler, this one has no null check on bld_data,
		// because it is only subscribed when a building exists.
		if (!_isDisposed) {
			var propChangedArgs = new PropertyNameCollection(e);

			if (propChangedArgs.Contains(new object[] { MessageFactory.LookupString(1648947311), MessageFactory.LookupString(1648947209), MessageFactory.LookupString(1648947252), MessageFactory.LookupString(1648947235) })) {
				RefreshResourceData();
			}
		}
	}
	#endregion

	#region Updating UIs
	// Removes all the widget included in the dialog.
	private void removeAllWidgetInfo() {
		// Object.Destroy removes the objects at the end of the frame, so the old and new rows
		// briefly coexist.
		for (int i = 0; i < widget_holder.Count; i++) {
			UnityEngine.Object.Destroy(widget_holder[i].gameObject);
		}
		// Clearing the list keeps normalizeWidgetPosition and later refreshes from touching
		// destroyed widgets.
		widget_holder.Clear();
	}

	/// <summary>
	/// Refreshes the data.
	/// </summary>
	private void RefreshData() {
		// Clears the previous build first, so calling RefreshData again never stacks duplicate
		// rows.
		removeAllWidgetInfo();

		switch (d_type) {
			case DialogMode.Info:
				// The title label under the background is formatted with the building's name and
				// current level.
				MineriaExtensions.GetChild<UILabel>((MonoBehaviour)background_sprite, new object[] { MessageFactory.LookupString(1648935345) }).text = string.Format(Localization.Get(MessageFactory.LookupString(1648943025)), bld_data.Info.Name, bld_data.Level);

				// The general stats block always comes first in Info mode. At most one
				// type-specific block follows it.
				widget_holder.Add(generateInfo());

				// Building type 9 adds troop rows, types 10, 56, 57 and 62 add a description
				// block, and type 0 adds loot. Any other type gets only the stats block.
				switch (bld_data.BuildingTypeId) {
					case 9:
						widget_holder.Add(generateTroopInfo());
						break;
					case 10:
					case 56:
					case 57:
					case 62:
						widget_holder.Add(generateFloatingDescription());
						break;
					case 0:
						widget_holder.Add(generateLootInfo());
						break;
				}
			break;
			case DialogMode.Upgrade:
				// In Upgrade mode the title shows the level being upgraded to, not the current
				// level.
				MineriaExtensions.GetChild<UILabel>((MonoBehaviour)background_sprite, new object[] { MessageFactory.LookupString(1648935345) }).text = string.Format(Localization.Get(MessageFactory.LookupString(1648948183)), bld_data.NextLevel);

				widget_holder.Add(generateInfo());

				// For building type 0, a limit-increase block is added only when
				// generateCtyCenterResources finds at least one limit that grows. When it returns
				// null, nothing is added.
				if (bld_data.BuildingTypeId == 0L) {
					UIWidget temp = generateCtyCenterResources();
					if (temp != null){
						widget_holder.Add(temp);
					}
				}

				// The cost block is added last, so it sits at the bottom of the stacked rows.
				widget_holder.Add(generateUpgradeCost());
			break;
			case DialogMode.Repair:
				MineriaExtensions.GetChild<UILabel>((MonoBehaviour)background_sprite, new object[] { MessageFactory.LookupString(1648935345) }).text = string.Format(Localization.Get(MessageFactory.LookupString(1648948216)), bld_data.Info.Name, bld_data.Level);
				// Repair mode shows a health bar comparing the building's current health to its
				// model maximum, followed by the repair cost block.
				widget_holder.Add(generateHp(MessageFactory.LookupString(1648948122), bld_data.Health, bld_data.Info.Model.Health));
				widget_holder.Add(generateCostTime(bld_data.GetHealCost()));
			break;
			case DialogMode.RepairAll:
				// RepairAll totals the health, maximum health and heal cost of every complete,
				// damaged defense building. For example, buildings at 40/100 and 70/100 give tHp
				// 110 and tMaxHp 200.
				float tHp = 0; float tMaxHp = 0;
				Cost tCost = new Cost();
				Dictionary<long, int> damagedBuildings = new Dictionary<long, int>();
				foreach (Building b in al_data.Buildings) {
					if (b.State == Structure.StructureState.Complete && b.Info.IsDefense && b.Health < b.Info.Model.Health) {
						tHp += b.Health;
						tMaxHp += b.Info.Model.Health;
						Cost cost = b.GetHealCost();
						tCost.costMetal += cost.costMetal;
						tCost.costMineral += cost.costMineral;
						tCost.costEnergy += cost.costEnergy;
						tCost.costTime += cost.costTime;
						// Counts damaged buildings per type id. Two damaged buildings of the same
						// type produce one entry with value 2.
						if (damagedBuildings.ContainsKey(b.BuildingTypeId)) {
							damagedBuildings[b.BuildingTypeId]++;
						}
						else {
							damagedBuildings[b.BuildingTypeId] = 1;
						}
					}
				}

				MineriaExtensions.GetChild<UILabel>((MonoBehaviour)background_sprite, new object[] { MessageFactory.LookupString(1648935345) }).text = Localization.Get(MessageFactory.LookupString(1648948158));
				widget_holder.Add(generateHp(MessageFactory.LookupString(1648948063), tHp, tMaxHp));
				// The icon strip only appears when something is damaged. The health and cost rows
				// are still added when nothing is damaged, with zero totals.
				if (damagedBuildings.Count > 0) {
					widget_holder.Add(generateItems(damagedBuildings));
				}
				widget_holder.Add(generateCostTime(tCost));
			break;
			case DialogMode.Almighty:
				// The list and the upgrade row are created empty. refreshAlmighty then fills the
				// header, the bonus values and the upgrade state, and it re-runs
				// normalizeWidgetPosition itself.
				widget_holder.Add(generateBonusList(MessageFactory.LookupString(1648948071)));
				widget_holder.Add(generateAlmightyUpgrade(MessageFactory.LookupString(1648948016)));
				refreshAlmighty();
			break;
		}

		// Runs after every row exists, because the layout depends on each row's final height.
		normalizeWidgetPosition();
	}

	/// <summary>
	/// Creates the almighty bonus container and adds one row per bonus entry into the grid. The
	/// grid is looked up from the whole dialog, which by then includes the new container.
	/// </summary>
	private UIWidget generateBonusList(string prefabName) {
		GameObject container = PrefabUtils.AddPrefabChild(prefabName, background_sprite.gameObject);
		bonus_list = container;
		UIWidget returnValue = container.GetComponent<UIWidget>();
		GameObject grid = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648947935));
		List<UnitEntry> entries = getBonusEntries();
		if (entries != null) {
			int rowPos = 0;
			foreach (UnitEntry entry in entries) {
				// Rows are placed at y 0, -69, -138 and so on, and kept in bonus_rows so
				// refreshAlmighty can fill their values later.
				GameObject row = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648947954), grid);
				UILabel nameLabel = MineriaExtensions.GetChild<UILabel>(row, MessageFactory.LookupString(1648912409));
				nameLabel.text = string.Format(MessageFactory.LookupString(1648947860), entry.Unit.Name);
				row.transform.localPosition = new Vector3(0f, rowPos, 0f);
				rowPos -= 69;
				bonus_rows.Add(row);
			}
			// The height reserves one 69-pixel slot per row, plus 51, plus another 69 for the
			// level header. For 3 entries: 69*3+51+69 = 327. When getBonusEntries returns null,
			// the prefab's own height is kept.
			returnValue.height = 69 * entries.Count + 51 + 69;
		}
		return returnValue;
	}

	/// <summary>
	/// Creates the almighty upgrade row and keeps it in almighty_upgrade. The click handler lives
	/// on a context object that carries this dialog and the row. The button state is set later by
	/// refreshAlmighty.
	/// </summary>
	private UIWidget generateAlmightyUpgrade(string prefabName) {
		AlmightyRowContext context = new AlmightyRowContext();
		context.Owner = this;
		context.Row = PrefabUtils.AddPrefabChild(prefabName, background_sprite.gameObject);
		almighty_upgrade = context.Row;
		UIWidget returnValue = context.Row.GetComponent<UIWidget>();
		MineriaExtensions.GetEventListener(context.Row, MessageFactory.LookupString(1648947449)).onClick = context.OnButtonClicked;
		return returnValue;
	}

	// Keeps the dialog inside the visible screen area.
	private void fitToScreen() {
		// Measures the dialog's bounds relative to the dialog root. The top edge may reach at most
		// 70 pixels below the top of the screen. For a screen 1000 high, the limit is 430, so a
		// top edge at 480 moves the dialog down by 50.
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(DialogHelper.GetRootObject().transform, DialogObject.transform);
		Vector3 screenSize = ScreenInfo.GetSize();
		if (bounds.max.y > screenSize.y / 2f - 70f) {
			DialogObject.transform.localPosition -= Vector3.up * (bounds.max.y - screenSize.y / 2f + 70f);
		}
	}

	/// <summary>
	/// Fills the almighty header and bonus values, then switches the list and upgrade row between
	/// their capped and upgradable layouts. It returns at once on a disposed dialog, so no
	/// destroyed widget is touched.
	/// </summary>
	private void refreshAlmighty() {
		if (IsDisposed) {
			return;
		}

		MineriaExtensions.GetChild<UILabel>((MonoBehaviour)background_sprite, new object[] { MessageFactory.LookupString(1648935345) }).text = getAlmightyHeader();

		List<UnitEntry> entries = getBonusEntries();
		// Values are matched to rows by index. A count mismatch leaves every row's value unchanged
		// rather than risking misaligned text.
		if (entries != null && entries.Count == bonus_rows.Count) {
			for (int i = 0; i < entries.Count; i++) {
				UnitEntry entry = entries[i];
				GameObject row = bonus_rows[i];
				UILabel valueLabel = MineriaExtensions.GetChild<UILabel>(row, new object[] { MessageFactory.LookupString(1648895112), MessageFactory.LookupString(1648890882) });
				valueLabel.text = formatBonus(entry);
			}
		}

		if (bonus_list) {
			UIWidget listWidget = bonus_list.GetComponent<UIWidget>();
			// At the max almighty level, the level header child is hidden, the grid's top anchor
			// moves up to -20, and the extra 69 pixels are removed. With 4 rows the height becomes
			// 327 instead of 396.
			if (isAlmightyMax()) {
				MineriaExtensions.GetChild(bonus_list, MessageFactory.LookupString(1648947841)).SetActive(false);
				MineriaExtensions.GetChild<UIWidget>(bonus_list, MessageFactory.LookupString(1648947935)).topAnchor.Set(1f, -20f);
				listWidget.height = 69 * bonus_rows.Count + 51;
			}
			else {
				MineriaExtensions.GetChild(bonus_list, MessageFactory.LookupString(1648947841)).SetActive(true);
				MineriaExtensions.GetChild<UILabel>(bonus_list, new object[] { MessageFactory.LookupString(1648947841), MessageFactory.LookupString(1648912409) }).text = Localization.Format(MessageFactory.LookupString(1648943534), new object[0]) + MessageFactory.LookupString(1648942773);
				// The header's value label is formatted with the current almighty level and the
				// next one.
				MineriaExtensions.GetChild<UILabel>(bonus_list, new object[] { MessageFactory.LookupString(1648947841), MessageFactory.LookupString(1648895112), MessageFactory.LookupString(1648890882) }).text = string.Format(MessageFactory.LookupString(1648947852), bld_data.AlmightyLevel, bld_data.AlmightyLevel + 1);
				MineriaExtensions.GetChild<UIWidget>(bonus_list, MessageFactory.LookupString(1648947935)).topAnchor.Set(1f, -89f);
				listWidget.height = 69 * bonus_rows.Count + 51 + 69;
			}
			// Depths are recomputed after children are toggled, so the reactivated header sorts
			// correctly against the rows.
			DepthSorter.UpdateDepths(bonus_list);
		}

		if (almighty_upgrade != null) {
			GameObject row = almighty_upgrade;
			UILabel requirementLabel = MineriaExtensions.GetChild<UILabel>(row, new object[] { MessageFactory.LookupString(1648947831), MessageFactory.LookupString(1648890882) });
			UISprite button = MineriaExtensions.GetChild<UISprite>(row, MessageFactory.LookupString(1648947449));
			UIWidget rowWidget = row.GetComponent<UIWidget>();
			// Grayscale is cleared first, so a state left by an earlier refresh does not carry
			// over.
			MineriaExtensions.Grayscale(button.gameObject, false);
			// The row is capped when the level is at its maximum or when a building dependency
			// blocks it. Either case shows a status label in place of the requirement text. The
			// max check wins, so the dependency message only appears below the max level.
			if (isAlmightyMax() || isAlmightyMaxByBuildingDependency()) {
				button.spriteName = MessageFactory.LookupString(1648886043);
				GameObject requirement = MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648947831));
				requirement.SetActive(false);
				UILabel statusLabel = MineriaExtensions.GetChild<UILabel>(row, MessageFactory.LookupString(1648947820));
				statusLabel.gameObject.SetActive(true);
				if (isAlmightyMax()) {
					statusLabel.text = Localization.Get(MessageFactory.LookupString(1648947741));
					statusLabel.color = DialogHelper.GetLightGrayColor();
				}
				else if (isAlmightyMaxByBuildingDependency()) {
					// The dependency message uses the cost entry for the next level. An unlockType
					// of -1 means only a level is required. Any other value names the required
					// building, looked up by that type at level 0. A null cost leaves the status
					// text unchanged.
					Cost requirementCost = SeasonData.Current.GetAlmightyCost(bld_data.BuildingTypeId, bld_data.AlmightyLevel + 1);
					if (requirementCost != null) {
						if (requirementCost.unlockType == -1L) {
							statusLabel.text = string.Format(Localization.Get(MessageFactory.LookupString(1648947750)), requirementCost.unlockLevel);
						}
						else {
							BuildingDefinition requiredBuilding = ChestList.Current.GetBuilding(requirementCost.unlockType, 0L);
							statusLabel.text = string.Format(Localization.Get(MessageFactory.LookupString(1648948708)), requiredBuilding.Name, requirementCost.unlockLevel);
						}
					}
					statusLabel.color = DialogHelper.GetOrangeColor();
				}
			}
			else {
				button.spriteName = MessageFactory.LookupString(1648887025);
				GameObject requirement = MineriaExtensions.GetChild(row, MessageFactory.LookupString(1648947831));
				requirement.SetActive(true);
				UILabel statusLabel = MineriaExtensions.GetChild<UILabel>(row, MessageFactory.LookupString(1648947820));
				statusLabel.gameObject.SetActive(false);
				bool isMPSufficient;
				// When upgradable, the requirement text comes from generateReqResult. Its out flag
				// picks the button sprite, which replaces the sprite assigned a few lines above.
				requirementLabel.text = generateReqResult(out isMPSufficient);
				// The row is given a fixed height of 420 in the upgradable state.
				rowWidget.height = 420;
				button.spriteName = isMPSufficient ? MessageFactory.LookupString(1648887025) : MessageFactory.LookupString(1648886043);
			}
			DepthSorter.UpdateDepths(rowWidget.gameObject);
			// Layout runs again because this method can change the heights of both the list and
			// the row.
			normalizeWidgetPosition();
		}
	}

	private string getAlmightyHeader() {
		// Returns an empty header when there is no building. Otherwise it formats the current
		// almighty level.
		string result = string.Empty;
		if (bld_data != null) {
			result = string.Format(Localization.Get(MessageFactory.LookupString(1648948659)), bld_data.AlmightyLevel);
		}
		return result;
	}

	private string formatBonus(UnitEntry entry) {
		// A missing current value falls back to a fixed placeholder string. With no next value,
		// only the current one is shown. Otherwise both are formatted together.
		string current = entry.CurrentBonusText;
		if (string.IsNullOrEmpty(current)) {
			current = MessageFactory.LookupString(1648948567);
		}
		string next = entry.NextBonusText;
		if (string.IsNullOrEmpty(next)) {
			return string.Format(MessageFactory.LookupString(1648948574), current);
		}
		return string.Format(MessageFactory.LookupString(1648947852), current, next);
	}

	private List<UnitEntry> getBonusEntries() {
		// Returns null when there is no building, the type has no almighty levels, or no bonus
		// calculators exist. Callers treat null as "no rows".
		List<UnitEntry> entries = null;
		if (bld_data != null && SeasonData.Current.HasAlmightyLevel(bld_data.BuildingTypeId)) {
			BonusCalculator[] bonuses = SeasonData.Current.GetBonuses(bld_data.BuildingTypeId);
			if (bonuses != null) {
				BonusLevel[] currentLevels = SeasonData.Current.GetBonusLevels(bld_data.BuildingTypeId, bld_data.AlmightyLevel);
				BonusLevel[] nextLevels = null;
				// Next-level values are only fetched when the building is not capped, so capped
				// bonuses end up with no next text.
				if (!isAlmightyMax() && !isAlmightyMaxByBuildingDependency()) {
					nextLevels = SeasonData.Current.GetBonusLevels(bld_data.BuildingTypeId, bld_data.AlmightyLevel + 1);
				}
				entries = new List<UnitEntry>();
				for (int i = 0; i < bonuses.Length; i++) {
					UnitEntry entry = new UnitEntry();
					entry.Unit = bonuses[i];
					// Entries with a null calculator are skipped, so the list can be shorter than
					// the bonus array. The level arrays are still read by the bonus index i.
					if (entry.Unit != null) {
						if (currentLevels != null) {
							// Level values are scaled by 100/1000. For example, a stored 125
							// becomes 12.5 before formatting.
							entry.CurrentBonusText = string.Format(MessageFactory.LookupString(1648948596), currentLevels[i].Value * 100 / 1000d);
						}
						if (nextLevels != null) {
							entry.NextBonusText = string.Format(MessageFactory.LookupString(1648948596), nextLevels[i].Value * 100 / 1000d);
						}
						entries.Add(entry);
					}
				}
			}
		}
		return entries;
	}

	/// <summary>
	/// Normalizes the widget position.
	/// </summary>
	private void normalizeWidgetPosition() {
		// Resets the background to a 140-pixel base and adds each row's height. Rows stack
		// downward from y = -100. For rows 200 and 150 high, they sit at -100 and -300, and the
		// background becomes 490.
		background_sprite.height = 140;

		int lPos = -100;
		for(int i = 0; i < widget_holder.Count; i++) {
			Vector3 wPos = widget_holder[i].transform.localPosition;
			wPos.y = lPos;
			widget_holder[i].transform.localPosition = wPos;
			lPos -= widget_holder[i].height;

			background_sprite.height += widget_holder[i].height;
		}

		// Realigns the dialog
		DialogObject.transform.localPosition = new Vector3(0f, ScreenInfo.GetSize().y / -2f + 220f + background_sprite.height, DialogObject.transform.localPosition.z);
	}

	// Bool checker
	private bool isAlmightyMax() {
		// Treated as maxed unless a building exists, its type has a positive max level, and the
		// current level is below it. With max 5, level 3 gives false and level 5 gives true. A max
		// of 0 gives true.
		bool result = true;

		if (bld_data != null) {
			int maxAUhc = SeasonData.Current.GetAlmightyMaxLevel(bld_data.BuildingTypeId);
			if (maxAUhc > 0 && bld_data.AlmightyLevel < maxAUhc) {
				result = false;
			}
		}

		return result;
	}

	/// <summary>
	/// Determines whether this instance is almighty max by building dependency.
	/// </summary>
	/// <returns><c>true</c> if this instance is almighty max by building dependency; otherwise, <c>false</c>.</returns>
	private bool isAlmightyMaxByBuildingDependency() {
		// With no building, this reports capped, which keeps next-level lookups from running.
		bool result = true;
		if (bld_data != null) {
			result = bld_data.IsAlmightyCappedByBuildingDependency;
		}
		return result;
	}

	/// <summary>
	/// Gets the user city center level.
	/// </summary>
	/// <returns>The user city center level.</returns>
	private int getUserCityCenterLevel() {
		// Returns the player's count of item type 257. generateReqResult compares that count
		// against the required almighty amount.
		return PlayerState.Current.GetItemCount(257);
	}

	/// <summary>
	/// Generates the req result.
	/// </summary>
	/// <returns>The req result.</returns>
	/// <param name="isMPSufficient">If set to <c>true</c> is MP sufficient.</param>
	private string generateReqResult(out bool isMPSufficient) {
		// The requirement is read for the current almighty level, not the next one. The check
		// passes when the count is at least the required amount: required 12 with count 10 is
		// insufficient. Each branch uses its own format with the required and current values.
		string result = string.Empty;

		int Cc_curLvl = getUserCityCenterLevel();
		int Cc_ReqLVl = (int)SeasonData.Current.GetAlmightyCostAmount(bld_data.BuildingTypeId, bld_data.AlmightyLevel);

		if (Cc_curLvl >= Cc_ReqLVl) {
			isMPSufficient = true;
			result = string.Format(MessageFactory.LookupString(1648948578), Cc_ReqLVl, Cc_curLvl);
		}
		else {
			isMPSufficient = false;
			result = string.Format(MessageFactory.LookupString(1648948491), Cc_ReqLVl, Cc_curLvl);
		}

		return result;
	}

	/// <param name="nameValue">Name value.</param>
	/// <param name="presentValue">Present value.</param>
	/// <param name="maximumValue">Maximum value.</param>
	private UIWidget generateHp(string nameValue, float presentValue, float maximumValue) {
		// Adds the row prefab named by nameValue, but writes the values into a health child found
		// by name across the whole dialog. The bar ratio is present over maximum: 110/200 fills
		// 0.55, and generateValue clamps it to 0..1.
		GameObject UIName = PrefabUtils.AddPrefabChild(nameValue, background_sprite.gameObject);
		string numberFormat = MessageFactory.LookupString(1648886847);
		generateValue(
			MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648947209)),
			string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), presentValue.ToString(numberFormat), maximumValue.ToString(numberFormat)),
			0f,
			presentValue / maximumValue,
			null,
			null);

		// Returns the widget of the added prefab, so its height takes part in the layout.
		return UIName.GetComponent<UIWidget>();
	}

	/// <summary>
	/// Generates the cost time.
	/// </summary>
	/// <returns>The cost time.</returns>
	/// <param name="addValue">Add value.</param>
	private UIWidget generateCostTime(Cost addValue) {
		// The context carries the dialog and the rounded gem cost to the time and gem button
		// handlers.
		CostRowContext context = new CostRowContext();
		context.Owner = this;
		string numberFormat = MessageFactory.LookupString(1648886847);
		GameObject pf_Upgrade_AT = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648948475), background_sprite.gameObject);
		GameObject resources = MineriaExtensions.GetChild(pf_Upgrade_AT, MessageFactory.LookupString(1648948354));
		GameObject timeButton = MineriaExtensions.GetChild(pf_Upgrade_AT, MessageFactory.LookupString(1648947449));
		GameObject gemButton = MineriaExtensions.GetChild(pf_Upgrade_AT, MessageFactory.LookupString(1648890445));

		MineriaExtensions.GetChild<UILabel>(timeButton, MessageFactory.LookupString(1648890882)).text = TimeFormatter.FormatDuration((float)addValue.costTime);
		MineriaExtensions.GetEventListener(timeButton).onClick = context.OnTimeClicked;
		// The gem cost is rounded up, so 12.2 shows and charges as 13.
		context.RoundedCost = (long)System.Math.Ceiling(addValue.GetGemCost(al_data));
		MineriaExtensions.GetChild<UILabel>(gemButton, MessageFactory.LookupString(1648890882)).text = context.RoundedCost.ToString(numberFormat);
		MineriaExtensions.GetEventListener(gemButton).onClick = context.OnGemsClicked;
		// Without a building (RepairAll), the time button is hidden and the gem button is centred
		// at x = 0.
		if (bld_data == null) {
			timeButton.SetActive(false);
			Vector3 position = gemButton.transform.localPosition;
			position.x = 0f;
			gemButton.transform.localPosition = position;
		}

		// Getting cost
		bool canAfford = true;
		UILabel costLabel = MineriaExtensions.GetChild<UILabel>(resources, new object[] { MessageFactory.LookupString(1648915769), MessageFactory.LookupString(1648890882) });
		costLabel.text = addValue.costMetal.ToString(numberFormat);
		// Each of the three costs is compared with its matching availability. A shortfall turns
		// that label orange and marks the row as unaffordable. Zero costs are still displayed.
		if (addValue.costMetal > al_data.CrystalAvailable) {
			costLabel.color = DialogHelper.GetOrangeColor();
			canAfford = false;
		}
		costLabel = MineriaExtensions.GetChild<UILabel>(resources, new object[] { MessageFactory.LookupString(1648915665), MessageFactory.LookupString(1648890882) });
		costLabel.text = addValue.costMineral.ToString(numberFormat);
		if (addValue.costMineral > al_data.MithrilAvailable) {
			costLabel.color = DialogHelper.GetOrangeColor();
			canAfford = false;
		}
		costLabel = MineriaExtensions.GetChild<UILabel>(resources, new object[] { MessageFactory.LookupString(1648915679), MessageFactory.LookupString(1648890882) });
		costLabel.text = addValue.costEnergy.ToString(numberFormat);
		if (addValue.costEnergy > al_data.GoldAvailable) {
			costLabel.color = DialogHelper.GetOrangeColor();
			canAfford = false;
		}
		// Only the time button is grayed on a shortfall. The gem button is never grayed here.
		MineriaExtensions.Grayscale(timeButton, !canAfford);

		return pf_Upgrade_AT.GetComponent<UIWidget>();
	}

	/// <summary>
	/// Builds an icon strip with one icon per damaged building type, using the level-1 definition's
	/// icon and the damaged count. Two child elements are hidden on each icon. The grid is
	/// repositioned once every icon has been added.
	/// </summary>
	private UIWidget generateItems(Dictionary<long, int> brokened) {
		GameObject container = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648948402), background_sprite.gameObject);
		UIGrid grid = MineriaExtensions.GetChild<UIGrid>(container, MessageFactory.LookupString(1648908474));
		foreach (KeyValuePair<long, int> item in brokened) {
			GameObject ResourceIcon_MIN = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648948310), grid.gameObject);
			BuildingDefinition asset = al_data.GetBuilding(item.Key, 1L);
			ResourceIcon_MIN.GetComponent<UIPrefabLoader>().Prefab = asset.Display.IconPrefab;
			MineriaExtensions.GetChild<UILabel>(ResourceIcon_MIN, MessageFactory.LookupString(1648886832)).text = string.Format(MessageFactory.LookupString(1648935681), item.Value);
			MineriaExtensions.GetChild(ResourceIcon_MIN, MessageFactory.LookupString(1648948340)).SetActive(false);
			MineriaExtensions.GetChild(ResourceIcon_MIN, MessageFactory.LookupString(1648890905)).SetActive(false);
		}
		grid.Reposition();

		return container.GetComponent<UIWidget>();
	}

	// Has the upgradable resource cost!
	private UIWidget generateCtyCenterResources() {
		// Compares each limit of the next level with the same index in the current level and adds
		// an icon for every increase. The loop indexes both arrays by i, so it relies on the
		// current level having at least as many limits.
		bool is_upgradable = false;
		BuildingDefinition asset = bld_data.Info;
		BuildingDefinition np = bld_data.NextLevelInfo;
		GameObject container = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648948402), background_sprite.gameObject);
		UIGrid grid = MineriaExtensions.GetChild<UIGrid>(container, MessageFactory.LookupString(1648908474));

		for (int i = 0; i < np.Limits.Length; i++) {
			if (np.Limits[i].Count > asset.Limits[i].Count) {
				GameObject ResourceIcon_MIN = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648948310), grid.gameObject);
				// Limit types 11 and 1 use fixed icons, sprites and info popups. Any other type is
				// shown with that building's level-1 icon, with its extra children hidden.
				switch (np.Limits[i].Type) {
				case 11:
					ResourceIcon_MIN.GetComponent<UIPrefabLoader>().Prefab = MessageFactory.LookupString(1648948326);
					// The label shows only the increase: a count going from 3 to 5 shows 2.
					MineriaExtensions.GetChild<UILabel>(ResourceIcon_MIN, MessageFactory.LookupString(1648886832)).text = string.Format(MessageFactory.LookupString(1648948235), np.Limits[i].Count - asset.Limits[i].Count);
					MineriaExtensions.GetChild<UISprite>(ResourceIcon_MIN, MessageFactory.LookupString(1648948340)).spriteName = MessageFactory.LookupString(1648942940);
					MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(ResourceIcon_MIN, MessageFactory.LookupString(1648890905))).onClick = capCrystalInfo;
					break;
				case 1:
					ResourceIcon_MIN.GetComponent<UIPrefabLoader>().Prefab = MessageFactory.LookupString(1648948276);
					MineriaExtensions.GetChild<UILabel>(ResourceIcon_MIN, MessageFactory.LookupString(1648886832)).text = string.Format(MessageFactory.LookupString(1648948235), np.Limits[i].Count - asset.Limits[i].Count);
					MineriaExtensions.GetChild<UISprite>(ResourceIcon_MIN, MessageFactory.LookupString(1648948340)).spriteName = MessageFactory.LookupString(1648949208);
					MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(ResourceIcon_MIN, MessageFactory.LookupString(1648890905))).onClick = capMithrilInfo;
					break;
				default:
					BuildingDefinition temp = al_data.GetBuilding((long)np.Limits[i].Type, 1L);
					ResourceIcon_MIN.GetComponent<UIPrefabLoader>().Prefab = temp.Display.IconPrefab;
					MineriaExtensions.GetChild<UILabel>(ResourceIcon_MIN, MessageFactory.LookupString(1648886832)).text = string.Format(MessageFactory.LookupString(1648948235), np.Limits[i].Count - asset.Limits[i].Count);
					MineriaExtensions.GetChild(ResourceIcon_MIN, MessageFactory.LookupString(1648948340)).SetActive(false);
					MineriaExtensions.GetChild(ResourceIcon_MIN, MessageFactory.LookupString(1648890905)).SetActive(false);
					break;
				}
				is_upgradable = true;
			}
		}
		grid.Reposition();

		UIWidget returnValue = null;
		// With no increase the container is released and null is returned. RefreshData then adds
		// nothing, so no empty block is laid out.
		if (is_upgradable) {
			returnValue = container.GetComponent<UIWidget>();
		} else {
			PrefabUtils.ReleaseObject(ref container);
		}

		return returnValue;
	}

	/// <summary>
	/// Builds a brief popup from a localized heading plus three formatted lines. The lines report
	/// the building's capacity, the city's stored amount for id 2, and the defense building space.
	/// </summary>
	private void capCrystalInfo(GameObject obje) {
		string information = Localization.Get(MessageFactory.LookupString(1648949194));
		information += string.Format(MessageFactory.LookupString(1648949225), string.Format(Localization.Get(MessageFactory.LookupString(1648949141)), bld_data.Info.Capacity));
		information += string.Format(MessageFactory.LookupString(1648949225), string.Format(Localization.Get(MessageFactory.LookupString(1648949175)), al_data.GetStoredAmount(2)));
		information += string.Format(MessageFactory.LookupString(1648949225), string.Format(Localization.Get(MessageFactory.LookupString(1648949078)), al_data.DefenseBuildingSpace));
		MessageBox2.ShowBriefly(information);
	}

	/// <summary>
	/// Same layout as capCrystalInfo, but it reports the stored amount for id 1 and the resource
	/// building space.
	/// </summary>
	private void capMithrilInfo(GameObject obje) {
		string information = Localization.Get(MessageFactory.LookupString(1648949116));
		information += string.Format(MessageFactory.LookupString(1648949225), string.Format(Localization.Get(MessageFactory.LookupString(1648949141)), bld_data.Info.Capacity));
		information += string.Format(MessageFactory.LookupString(1648949225), string.Format(Localization.Get(MessageFactory.LookupString(1648949175)), al_data.GetStoredAmount(1)));
		information += string.Format(MessageFactory.LookupString(1648949225), string.Format(Localization.Get(MessageFactory.LookupString(1648949078)), al_data.ResourceBuildingSpace));
		MessageBox2.ShowBriefly(information);
	}

	/// <summary>
	/// The resource group is always shown. Its three labels are only filled when the building has
	/// loot, and otherwise keep the prefab's text.
	/// </summary>
	private UIWidget generateLootInfo() {
		GameObject container = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648949018), background_sprite.gameObject);
		GameObject resources = MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648948354));
		resources.SetActive(true);
		if (bld_data.Loot != null) {
			string numberFormat = MessageFactory.LookupString(1648886847);
			MineriaExtensions.GetChild<UILabel>(resources, new object[] { MessageFactory.LookupString(1648915769), MessageFactory.LookupString(1648890882) }).text = bld_data.Loot.Crystal.ToString(numberFormat);
			MineriaExtensions.GetChild<UILabel>(resources, new object[] { MessageFactory.LookupString(1648915665), MessageFactory.LookupString(1648890882) }).text = bld_data.Loot.Mithril.ToString(numberFormat);
			MineriaExtensions.GetChild<UILabel>(resources, new object[] { MessageFactory.LookupString(1648915679), MessageFactory.LookupString(1648890882) }).text = bld_data.Loot.Gold.ToString(numberFormat);
		}
		return container.GetComponent<UIWidget>();
	}

	/// <summary>
	/// The block height follows the description text. A label printed 120 pixels high gives 156.
	/// printedSize is read after the text is set, so it reflects the new content.
	/// </summary>
	private UIWidget generateFloatingDescription() {
		GameObject pf_Description = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648949024), background_sprite.gameObject);
		UILabel dc = MineriaExtensions.GetChild<UILabel>(pf_Description, MessageFactory.LookupString(1648935345));
		dc.text = bld_data.Info.Description;

		UIWidget returnValue = pf_Description.GetComponent<UIWidget>();
		returnValue.height = (int)dc.printedSize.y + 36;
		return returnValue;
	}

	private void requestUpgrade() {
		// When the config flag is on and a type-0 building is exactly at RankingTierCount, a
		// notice is shown first. Its callback only continues to startUpgrade on button 0.
		// Otherwise the upgrade starts directly.
		if (ConfigData.Current.EnableCityLevelAsReferralCodeCap && bld_data.BuildingTypeId == 0L && bld_data.Level == ConfigData.Current.RankingTierCount) {
			ConfirmDialog2.Open(Localization.Get(MessageFactory.LookupString(1648888176)), TimeFormatter.FormatLocalized(MessageFactory.LookupString(1648948930), new object[] { ConfigData.Current.RankingTierCount })).SetCallback(BuildingDialogReq_Clicked);
		}
		else {
			startUpgrade();
		}
	}

	private void startUpgrade() {
		// When no bag item is missing, the upgrade is issued and the dialog closes. Otherwise a
		// confirm dialog names item 258 and the building, and the context keeps that dialog for
		// its callback.
		if (!bld_data.IsMissingBagItem(bld_data.NextLevelInfo)) {
			al_data.UpgradeBuilding(PlayerState.Current, bld_data);
			CloseDialog();
		} else {
			ExecuteConfirmContext context = new ExecuteConfirmContext();
			context.ConfirmDialog = ConfirmDialog2.Open(Localization.Get(MessageFactory.LookupString(1648948967)), string.Format(Localization.Get(MessageFactory.LookupString(1648948878)), PlayerStats.Current.GetItem(258).Name, bld_data.Info.Name));
			context.ConfirmDialog.SetCallback(context.OnButtonClicked);
		}
	}

	private void instantUpgradeReq_Clicked(long gemCost) {
		// The gem cost is carried in the context's BuildingType field, so the notice callback can
		// pass it on. The same config and level check as requestUpgrade decides whether the notice
		// appears.
		BuildingTypeContext context = new BuildingTypeContext();
		context.BuildingType = gemCost;
		context.Owner = this;
		if (ConfigData.Current.EnableCityLevelAsReferralCodeCap && bld_data.BuildingTypeId == 0L && bld_data.Level == ConfigData.Current.RankingTierCount) {
			ConfirmDialog2.Open(Localization.Get(MessageFactory.LookupString(1648888176)), TimeFormatter.FormatLocalized(MessageFactory.LookupString(1648948930), new object[] { ConfigData.Current.RankingTierCount })).SetCallback(context.OnNoticeClosed);
		}
		else {
			instantUpgrade(context.BuildingType);
		}
	}

	private void instantUpgrade(long gemCost) {
		// The instant upgrade needs the bag item too. If it is present, a gem-priced confirm runs
		// upgradeInstantly on confirmation.
		if (!bld_data.IsMissingBagItem(bld_data.NextLevelInfo)) {
			ConfirmDialog.Show(Localization.Get(MessageFactory.LookupString(1648947431)), Localization.Get(MessageFactory.LookupString(1648947328)), MessageFactory.LookupString(1648947386), gemCost).OnConfirm(upgradeInstantly);
		}
		else {
			UpgradeConfirmContext context = new UpgradeConfirmContext();
			context.ConfirmDialog = ConfirmDialog2.Open(Localization.Get(MessageFactory.LookupString(1648948967)), string.Format(Localization.Get(MessageFactory.LookupString(1648948878)), PlayerStats.Current.GetItem(258).Name, bld_data.Info.Name));
			context.ConfirmDialog.SetCallback(context.OnButtonClicked);
		}
	}

	private UIWidget generateUpgradeCost() {
		// Builds the upgrade cost block from the next level's Cost and the building's next-level
		// gem cost. The time button and gem button go through the context's upgrade handlers.
		UpgradeCostContext context = new UpgradeCostContext();
		context.Owner = this;
		string numberFormat = MessageFactory.LookupString(1648886847);
		BuildingDefinition next = bld_data.NextLevelInfo;
		Cost upgradeCost = next.Cost;
		GameObject container = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648948822), background_sprite.gameObject);
		GameObject resources = MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648948354));
		GameObject timeButton = MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648947449));
		GameObject gemButton = MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648890445));

		MineriaExtensions.GetChild<UILabel>(timeButton, MessageFactory.LookupString(1648890882)).text = TimeFormatter.FormatDuration((float)upgradeCost.costTime);
		MineriaExtensions.GetEventListener(timeButton).onClick = context.OnUpgradeClicked;
		context.UpgradeCost = bld_data.GetNextLevelGemCost();
		MineriaExtensions.GetChild<UILabel>(gemButton, MessageFactory.LookupString(1648890882)).text = context.UpgradeCost.ToString(numberFormat);
		MineriaExtensions.GetEventListener(gemButton).onClick = context.OnInstantUpgradeClicked;

		bool canUpgrade = true;
		bool canInstantUpgrade = true;
		// When the unlock requirement is met, the resource costs and any item cost are shown.
		// Otherwise the resources are hidden, a requirement panel is shown, and both buttons are
		// disabled.
		if (al_data.HasResource(upgradeCost.unlockType, upgradeCost.unlockLevel)) {
			UILabel costLabel = MineriaExtensions.GetChild<UILabel>(resources, new object[] { MessageFactory.LookupString(1648915769), MessageFactory.LookupString(1648890882) });
			costLabel.text = upgradeCost.costMetal.ToString(numberFormat);
			// A resource shortfall turns that label orange and blocks only the normal upgrade. The
			// gem upgrade stays available.
			if (upgradeCost.costMetal > al_data.CrystalAvailable) {
				costLabel.color = DialogHelper.GetOrangeColor();
				canUpgrade = false;
			}
			costLabel = MineriaExtensions.GetChild<UILabel>(resources, new object[] { MessageFactory.LookupString(1648915665), MessageFactory.LookupString(1648890882) });
			costLabel.text = upgradeCost.costMineral.ToString(numberFormat);
			if (upgradeCost.costMineral > al_data.MithrilAvailable) {
				costLabel.color = DialogHelper.GetOrangeColor();
				canUpgrade = false;
			}
			costLabel = MineriaExtensions.GetChild<UILabel>(resources, new object[] { MessageFactory.LookupString(1648915679), MessageFactory.LookupString(1648890882) });
			costLabel.text = upgradeCost.costEnergy.ToString(numberFormat);
			if (upgradeCost.costEnergy > al_data.GoldAvailable) {
				costLabel.color = DialogHelper.GetOrangeColor();
				canUpgrade = false;
			}

			if (upgradeCost.costItem != null && upgradeCost.costItem.Amount > 0) {
				string slotName = null;
				// The item cost takes over the first slot whose resource cost is zero, checked in
				// the order energy, mineral, metal. Costs of 500, 0 and 200 give the mineral slot.
				// If no resource cost is zero, the item is not shown.
				if (upgradeCost.costEnergy == 0L) {
					slotName = MessageFactory.LookupString(1648915679);
				}
				else if (upgradeCost.costMineral == 0L) {
					slotName = MessageFactory.LookupString(1648915665);
				}
				else if (upgradeCost.costMetal == 0L) {
					slotName = MessageFactory.LookupString(1648915769);
				}
				if (!string.IsNullOrEmpty(slotName)) {
					ItemData2 item = upgradeCost.costItem.Info;
					if (item != null) {
						UIPrefabLoader prefabLoader = MineriaExtensions.GetChild<UIPrefabLoader>(resources, new object[] { slotName, MessageFactory.LookupString(1648891477) });
						prefabLoader.Prefab = item.DescriptionKey;
						UISprite icon = MineriaExtensions.GetChild<UISprite>(resources, new object[] { slotName, MessageFactory.LookupString(1648891477) });
						// The slot's own sprite is disabled so it does not overlap the item prefab
						// the loader displays.
						icon.enabled = false;
						UILabel amountLabel = MineriaExtensions.GetChild<UILabel>(resources, new object[] { slotName, MessageFactory.LookupString(1648890882) });
						amountLabel.text = upgradeCost.costItem.Amount.ToString(numberFormat);
						int curQuantity = PlayerState.Current.GetItemCount(upgradeCost.costItem.Type);
						// Too few items blocks both the normal and the gem upgrade, because
						// instantUpgrade also needs the item.
						if (upgradeCost.costItem.Amount > curQuantity) {
							amountLabel.color = DialogHelper.GetOrangeColor();
							canUpgrade = false;
							canInstantUpgrade = false;
						}
					}
				}
			}
		}
		else {
			GameObject requirement = MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648948861));
			requirement.SetActive(true);
			resources.SetActive(false);
			UILabel requirementLabel = MineriaExtensions.GetChild<UILabel>(requirement, MessageFactory.LookupString(1648891560));
			requirementLabel.gameObject.SetActive(true);
			// The null-conditional passes null as the building name when no definition matches.
			// The text is formatted anyway.
			requirementLabel.text = string.Format(Localization.Get(MessageFactory.LookupString(1648948842)), al_data.GetBuilding(upgradeCost.unlockType, upgradeCost.unlockLevel)?.Name, upgradeCost.unlockLevel);
			// An unlockType of -1 means a level requirement. The label is replaced, a level info
			// panel with its own popup is shown, and the label and panel are moved to fixed
			// positions.
			if (upgradeCost.unlockType == -1L) {
				requirementLabel.text = Localization.Get(MessageFactory.LookupString(1648948786));
				GameObject levelInfo = MineriaExtensions.GetChild(requirement, MessageFactory.LookupString(1648896012));
				levelInfo.SetActive(true);
				MineriaExtensions.GetChild<UILabel>(levelInfo, MessageFactory.LookupString(1648890882)).text = TimeFormatter.FormatLocalized(MessageFactory.LookupString(1648937241), new object[] { upgradeCost.unlockLevel });
				MineriaExtensions.GetChild<UILabel>(levelInfo, new object[] { MessageFactory.LookupString(1648912454), MessageFactory.LookupString(1648886201) }).text = upgradeCost.unlockLevel.ToString();
				UIEventListener listener = MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(levelInfo, MessageFactory.LookupString(1648890905)));
				listener.onClick = showCityLevelInfo;
				levelInfo.transform.localPosition = new Vector3(0f, -30f, 0f);
				requirementLabel.transform.localPosition = new Vector3(0f, 40f, 0f);
			}
			canUpgrade = false;
			canInstantUpgrade = false;
		}
		// Grayscale reflects the two flags separately, so the gem button can stay active while the
		// time button is grayed.
		MineriaExtensions.Grayscale(timeButton, !canUpgrade);
		MineriaExtensions.Grayscale(gemButton, !canInstantUpgrade);
		return container.GetComponent<UIWidget>();
	}

	/// <summary>
	/// Refreshes the total resource holder.
	/// </summary>
	private void RefreshResourceData() {
		// Rewrites rows under the whole dialog, found by name, mirroring generateInfo's values.
		// Unlike generateInfo, it does not collect rows or change layout, so only text, slider
		// values and sprites update.
		string numberFormat = MessageFactory.LookupString(1648886847);
		BuildingDefinition current = bld_data.Info;
		BuildingDefinition next = bld_data.NextLevelInfo;
		// The health row is skipped in Upgrade mode when the next level does not raise health,
		// matching generateInfo.
		if (d_type != DialogMode.Upgrade || next.Model.Health > current.Model.Health) {
			GameObject container = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648947209));
			string healthString;
			if (d_type == DialogMode.Upgrade) {
				healthString = current.Model.Health.ToString(numberFormat);
			} else {
				healthString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), bld_data.Health.ToString(numberFormat), bld_data.Info.Model.Health.ToString(numberFormat));
			}
			generateValue(
				container,
				healthString,
				next.Model.Health - current.Model.Health,
				bld_data.Health / current.Model.Health,
				null,
				null);
		}
		// Building types 0, 1 and 2 scale their bar by the current level's capacity and show the
		// capacity increase. Types 58, 59 and 61 use EffectiveCapacity with Math.Max(1, …), so a
		// zero capacity cannot divide by zero, and they show no delta.
		switch (bld_data.BuildingTypeId) {
			case 0:
				{
					GameObject container = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648945496));
					string cpString;
					if (d_type == DialogMode.Upgrade) {
						cpString = current.Capacity.ToString(numberFormat);
					} else {
						cpString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)bld_data.AccumulatedResource, current.Capacity);
					}
					generateValue(
						container,
						cpString,
						(float)(next.Capacity - current.Capacity),
						bld_data.AccumulatedResource / current.Capacity,
						MessageFactory.LookupString(1648942897),
						MessageFactory.LookupString(1648941911));
				}
				break;
			case 2:
				{
					GameObject container = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648945496));
					string cpString;
					if (d_type == DialogMode.Upgrade) {
						cpString = current.Capacity.ToString(numberFormat);
					} else {
						cpString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)bld_data.AccumulatedResource, current.Capacity);
					}
					generateValue(
						container,
						cpString,
						(float)(next.Capacity - current.Capacity),
						bld_data.AccumulatedResource / current.Capacity,
						MessageFactory.LookupString(1648942870),
						MessageFactory.LookupString(1648941990));
				}
				break;
			case 59:
				{
					GameObject container = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648945496));
					string cpString;
					if (d_type == DialogMode.Upgrade) {
						cpString = current.Capacity.ToString(numberFormat);
					} else {
						cpString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)bld_data.AccumulatedResource, bld_data.EffectiveCapacity);
					}
					generateValue(
						container,
						cpString,
						0f,
						bld_data.AccumulatedResource / System.Math.Max(1L, bld_data.EffectiveCapacity),
						MessageFactory.LookupString(1648942870),
						MessageFactory.LookupString(1648941990));
				}
				break;
			case 1:
				{
					GameObject container = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648945496));
					string cpString;
					if (d_type == DialogMode.Upgrade) {
						cpString = current.Capacity.ToString(numberFormat);
					} else {
						cpString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)bld_data.AccumulatedResource, current.Capacity);
					}
					generateValue(
						container,
						cpString,
						(float)(next.Capacity - current.Capacity),
						bld_data.AccumulatedResource / current.Capacity,
						MessageFactory.LookupString(1648942975),
						MessageFactory.LookupString(1648941958));
				}
				break;
			case 58:
				{
					GameObject container = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648945496));
					string cpString;
					if (d_type == DialogMode.Upgrade) {
						cpString = current.Capacity.ToString(numberFormat);
					} else {
						cpString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)bld_data.AccumulatedResource, bld_data.EffectiveCapacity);
					}
					generateValue(
						container,
						cpString,
						0f,
						bld_data.AccumulatedResource / System.Math.Max(1L, bld_data.EffectiveCapacity),
						MessageFactory.LookupString(1648942975),
						MessageFactory.LookupString(1648941958));
				}
				break;
			case 61:
				{
					GameObject container = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648945496));
					string cpString;
					if (d_type == DialogMode.Upgrade) {
						cpString = current.Capacity.ToString(numberFormat);
					} else {
						cpString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)bld_data.AccumulatedResource, bld_data.EffectiveCapacity);
					}
					generateValue(
						container,
						cpString,
						0f,
						bld_data.AccumulatedResource / System.Math.Max(1L, bld_data.EffectiveCapacity),
						MessageFactory.LookupString(1648942897),
						MessageFactory.LookupString(1648941911));
				}
				break;
			case 7:
			case 17:
				// Types 7 and 17 only refresh energy when the building has an energy cap. Energy
				// figures are divided by GameConstants.TimeToEnergyRatio for display, while the
				// bar ratio uses the raw values.
				if (bld_data.HasEnergyCap) {
					GameObject container = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648947252));
					string energyString;
					if (d_type == DialogMode.Upgrade) {
						energyString = (current.EnergyPoint / GameConstants.TimeToEnergyRatio).ToString(numberFormat);
					} else {
						energyString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)(bld_data.Energy / GameConstants.TimeToEnergyRatio), current.EnergyPoint / GameConstants.TimeToEnergyRatio);
					}
					generateValue(
						container,
						energyString,
						(next.EnergyPoint - current.EnergyPoint) / GameConstants.TimeToEnergyRatio,
						(float)bld_data.Energy / (float)current.EnergyPoint,
						null,
						null);
				}
				break;
			case 9:
				// Type 9 refreshes only in Info mode. In an own city it compares the available
				// troop count with capacity and switches the slider sprite once the count reaches
				// capacity. Otherwise it shows the capacity alone.
				if (d_type == DialogMode.Info) {
					if (al_data.ijo == SlotInfo.CityMode.Own) {
						GameObject container = MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648949716));
						string troopString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), PlayerState.Current.AvailableTroopCount, al_data.TotalTroopCapacity);
						float ratio = (float)PlayerState.Current.AvailableTroopCount / (float)al_data.TotalTroopCapacity;
						string sliderSprite;
						if (PlayerState.Current.AvailableTroopCount < al_data.TotalTroopCapacity) {
							sliderSprite = MessageFactory.LookupString(1648941990);
						} else {
							sliderSprite = MessageFactory.LookupString(1648891653);
						}
						generateValue(container, troopString, 0f, ratio, null, sliderSprite);
					}
					else {
						generateValue(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648949716)), al_data.TotalTroopCapacity.ToString(numberFormat), 0f, 0f, null, null);
					}
					// Visit mode shows a formatted space count and a fixed text in place of the
					// troop and wounded breakdown.
					if (al_data.ijo != SlotInfo.CityMode.Visit) {
						MineriaExtensions.GetChild<UILabel>(DialogObject, new object[] { MessageFactory.LookupString(1648949705), MessageFactory.LookupString(1648890882) }).text = string.Format(MessageFactory.LookupString(1648949752), al_data.TotalTroopSpace, Localization.Format(MessageFactory.LookupString(1648949654), new object[] { al_data.TotalTroopCount }));
						UILabel woundedLabel = MineriaExtensions.GetChild<UILabel>(DialogObject, new object[] { MessageFactory.LookupString(1648949685), MessageFactory.LookupString(1648890882) });
						string woundedCount;
						// The wounded text includes the number of troops in healing only when that
						// number is positive.
						if (al_data.TroopsInHealing > 0L) {
							woundedCount = string.Format(MessageFactory.LookupString(1648949673), al_data.TotalWoundedTroop, al_data.TroopsInHealing);
						} else {
							woundedCount = al_data.TotalWoundedTroop.ToString(numberFormat);
						}
						woundedLabel.text = string.Format(MessageFactory.LookupString(1648949752), al_data.TotalWoundedTroopSpace, Localization.Format(MessageFactory.LookupString(1648949654), new object[] { woundedCount }));
					}
					else {
						MineriaExtensions.GetChild<UILabel>(DialogObject, new object[] { MessageFactory.LookupString(1648949705), MessageFactory.LookupString(1648890882) }).text = PlayerState.Current.FormatCount(al_data.TotalTroopSpace);
						MineriaExtensions.GetChild<UILabel>(DialogObject, new object[] { MessageFactory.LookupString(1648949685), MessageFactory.LookupString(1648890882) }).text = Localization.Get(MessageFactory.LookupString(1648942065));
					}
				}
			break;
			default:
				// Other types only get a troop-count row when their model is an army station.
				// Visit mode formats the count with PlayerState.FormatCount.
				if (bld_data.Info.Model.IsArmyStation) {
					if (al_data.ijo == SlotInfo.CityMode.Visit) {
						generateValue(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648949599)), PlayerState.Current.FormatCount(al_data.TotalTroopCount), 0f, 0f, null, null);
					}
					else {
						generateValue(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648949599)), al_data.TotalTroopCount.ToString(numberFormat), 0f, 0f, null, null);
					}
					MineriaExtensions.GetChild<UILocalize>(DialogObject, new object[] { MessageFactory.LookupString(1648949599), MessageFactory.LookupString(1648935345) }).key = MessageFactory.LookupString(1648949619);
				}
			break;
		}
	}

	/// <summary>
	/// Builds the troop block for building type 9. For an own city, the bar is the available troop
	/// space over total capacity: 30 over 40 fills 0.75. The slider sprite changes once space
	/// reaches capacity.
	/// </summary>
	private UIWidget generateTroopInfo() {
		string numberFormat = MessageFactory.LookupString(1648886847);
		GameObject container = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648949528), background_sprite.gameObject);
		UIWidget returnValue = container.GetComponent<UIWidget>();
		if (al_data.ijo == SlotInfo.CityMode.Own) {
			GameObject capacity = MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949716));
			string troopString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), PlayerState.Current.AvailableTroopSpace, al_data.TotalTroopCapacity);
			float ratio = (float)PlayerState.Current.AvailableTroopSpace / (float)al_data.TotalTroopCapacity;
			string sliderSprite;
			if (PlayerState.Current.AvailableTroopSpace < al_data.TotalTroopCapacity) {
				sliderSprite = MessageFactory.LookupString(1648941990);
			} else {
				sliderSprite = MessageFactory.LookupString(1648891653);
			}
			generateValue(capacity, troopString, 0f, ratio, null, sliderSprite);
			// The army line comes from the player's report, combining owned unit space with the
			// owned unit count.
			MineriaExtensions.GetChild<UILabel>(container, new object[] { MessageFactory.LookupString(1648949539), MessageFactory.LookupString(1648890882) }).text = string.Format(MessageFactory.LookupString(1648949752), PlayerState.Current.Report.OwnedArmyUnitSpace, Localization.Format(MessageFactory.LookupString(1648949654), new object[] { PlayerState.Current.Report.OwnedArmyUnitCount }));
		}
		else {
			// In other city modes, the capacity and army lines show a fixed localized text.
			generateValue(MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949716)), Localization.Get(MessageFactory.LookupString(1648942065)), 0f, 0f, null, null);
			MineriaExtensions.GetChild<UILabel>(container, new object[] { MessageFactory.LookupString(1648949539), MessageFactory.LookupString(1648890882) }).text = Localization.Get(MessageFactory.LookupString(1648942065));
		}
		// Like the type 9 case in RefreshResourceData, these labels are looked up across the whole
		// dialog, not just within this block.
		if (al_data.ijo != SlotInfo.CityMode.Visit) {
			MineriaExtensions.GetChild<UILabel>(DialogObject, new object[] { MessageFactory.LookupString(1648949705), MessageFactory.LookupString(1648890882) }).text = string.Format(MessageFactory.LookupString(1648949752), al_data.TotalTroopSpace, Localization.Format(MessageFactory.LookupString(1648949654), new object[] { al_data.TotalTroopCount }));
			UILabel woundedLabel = MineriaExtensions.GetChild<UILabel>(DialogObject, new object[] { MessageFactory.LookupString(1648949685), MessageFactory.LookupString(1648890882) });
			string woundedCount;
			if (al_data.TroopsInHealing > 0L) {
				woundedCount = string.Format(MessageFactory.LookupString(1648949673), al_data.TotalWoundedTroop, al_data.TroopsInHealing);
			} else {
				woundedCount = al_data.TotalWoundedTroop.ToString(numberFormat);
			}
			woundedLabel.text = string.Format(MessageFactory.LookupString(1648949752), al_data.TotalWoundedTroopSpace, Localization.Format(MessageFactory.LookupString(1648949654), new object[] { woundedCount }));
		}
		else {
			MineriaExtensions.GetChild<UILabel>(DialogObject, new object[] { MessageFactory.LookupString(1648949705), MessageFactory.LookupString(1648890882) }).text = PlayerState.Current.FormatCount(al_data.TotalTroopSpace);
			MineriaExtensions.GetChild<UILabel>(DialogObject, new object[] { MessageFactory.LookupString(1648949685), MessageFactory.LookupString(1648890882) }).text = Localization.Get(MessageFactory.LookupString(1648942065));
		}
		return returnValue;
	}

	private UIWidget generateInfo() {
		string numberFormat = MessageFactory.LookupString(1648886847);
		GameObject container = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648949461), background_sprite.gameObject);
		UIWidget returnValue = container.GetComponent<UIWidget>();
		List<GameObject> todos = new List<GameObject>();
		BuildingDefinition cur_asset = bld_data.Info;
		BuildingDefinition next_asset = bld_data.NextLevelInfo;

		// In Upgrade mode a row appears only when the next level improves it. The same rule
		// applies to range, output and capacity for type 9.
		if (d_type != DialogMode.Upgrade || next_asset.Model.Health > cur_asset.Model.Health) {
			string healthString;
			if (d_type == DialogMode.Upgrade) {
				healthString = cur_asset.Model.Health.ToString(numberFormat);
			} else {
				healthString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), bld_data.Health.ToString(numberFormat), bld_data.Info.Model.Health.ToString(numberFormat));
			}
			todos.Add(generateValue(
				MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648947209)),
				healthString,
				next_asset.Model.Health - cur_asset.Model.Health,
				bld_data.Health / cur_asset.Model.Health,
				null,
				null));
		}

		switch (bld_data.BuildingTypeId) {
		case 2:
		case 1:
			{
				// Types 2 and 1 share one layout that differs only in icon and slider sprites. The
				// output row has no slider and shows the output increase.
				string spriteName = bld_data.BuildingTypeId == 2L ? MessageFactory.LookupString(1648942870) : MessageFactory.LookupString(1648942975);
				string sliderName = bld_data.BuildingTypeId == 2L ? MessageFactory.LookupString(1648941990) : MessageFactory.LookupString(1648941958);
				string cpString;
				if (d_type == DialogMode.Upgrade) {
					cpString = cur_asset.Capacity.ToString(numberFormat);
				} else {
					cpString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)bld_data.AccumulatedResource, cur_asset.Capacity);
				}
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648945496)),
					cpString,
					(float)(next_asset.Capacity - cur_asset.Capacity),
					bld_data.AccumulatedResource / cur_asset.Capacity,
					spriteName,
					sliderName));
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949494)),
					string.Format(Localization.Get(MessageFactory.LookupString(1648949484)), cur_asset.Output),
					(float)(next_asset.Output - cur_asset.Output),
					0f,
					spriteName,
					null));
			}
			break;
		case 59:
		case 58:
		case 61:
			{
				string spriteName;
				string sliderName;
				// Types 59, 58 and 61 use EffectiveCapacity, guarded by Math.Max(1, …), and show
				// no delta.
				if (bld_data.BuildingTypeId == 59L) {
					spriteName = MessageFactory.LookupString(1648942870);
					sliderName = MessageFactory.LookupString(1648941990);
				} else if (bld_data.BuildingTypeId == 58L) {
					spriteName = MessageFactory.LookupString(1648942975);
					sliderName = MessageFactory.LookupString(1648941958);
				} else {
					spriteName = MessageFactory.LookupString(1648942897);
					sliderName = MessageFactory.LookupString(1648941911);
				}
				string cpString;
				if (d_type == DialogMode.Upgrade) {
					cpString = cur_asset.Capacity.ToString(numberFormat);
				} else {
					cpString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)bld_data.AccumulatedResource, bld_data.EffectiveCapacity);
				}
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648945496)),
					cpString,
					0f,
					bld_data.AccumulatedResource / System.Math.Max(1L, bld_data.EffectiveCapacity),
					spriteName,
					sliderName));
			}
			break;
		case 4:
		case 18:
		case 3:
			{
				string spriteName;
				string sliderName;
				// Types 4, 18 and 3 measure their bar by Inventory over the current capacity, for
				// example 250 of 1000 fills 0.25.
				if (bld_data.BuildingTypeId == 4L) {
					spriteName = MessageFactory.LookupString(1648942870);
					sliderName = MessageFactory.LookupString(1648941990);
				} else if (bld_data.BuildingTypeId == 18L) {
					spriteName = MessageFactory.LookupString(1648942897);
					sliderName = MessageFactory.LookupString(1648941911);
				} else {
					spriteName = MessageFactory.LookupString(1648942975);
					sliderName = MessageFactory.LookupString(1648941958);
				}
				string cpString;
				if (d_type == DialogMode.Upgrade) {
					cpString = cur_asset.Capacity.ToString(numberFormat);
				} else {
					cpString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)bld_data.Inventory, cur_asset.Capacity);
				}
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648945496)),
					cpString,
					(float)(next_asset.Capacity - cur_asset.Capacity),
					(float)bld_data.Inventory / (float)cur_asset.Capacity,
					spriteName,
					sliderName));
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949428)),
					cur_asset.Output.ToString(numberFormat),
					(float)(next_asset.Output - cur_asset.Output),
					0f,
					spriteName,
					null));
			}
			break;
		case 0:
			{
				string cpString;
				if (d_type == DialogMode.Upgrade) {
					cpString = cur_asset.Capacity.ToString(numberFormat);
				} else {
					cpString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)bld_data.AccumulatedResource, bld_data.EffectiveCapacity);
				}
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648945496)),
					cpString,
					(float)(next_asset.Capacity - cur_asset.Capacity),
					bld_data.AccumulatedResource / bld_data.EffectiveCapacity,
					MessageFactory.LookupString(1648942897),
					MessageFactory.LookupString(1648941911)));
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949494)),
					string.Format(Localization.Get(MessageFactory.LookupString(1648949484)), cur_asset.Output),
					(float)(next_asset.Output - cur_asset.Output),
					0f,
					MessageFactory.LookupString(1648942897),
					null));
				// For type 0, the capacity row's label key is replaced so it reads differently
				// from the storage buildings.
				MineriaExtensions.GetChild<UILocalize>(container, new object[] { MessageFactory.LookupString(1648945496), MessageFactory.LookupString(1648935345) }).key = MessageFactory.LookupString(1648949413);
				// The two storage rows only appear in Info mode, so the inner Upgrade branches
				// never run here. Their info buttons open capCrystalInfo and capMithrilInfo.
				if (d_type == DialogMode.Info) {
					string storageString;
					if (d_type == DialogMode.Upgrade) {
						storageString = cur_asset.Capacity.ToString(numberFormat);
					} else {
						storageString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), al_data.GetStoredAmount(2), cur_asset.Capacity);
					}
					todos.Add(generateValue(
						MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949322)),
						storageString,
						(float)(next_asset.Capacity - cur_asset.Capacity),
						(float)al_data.GetStoredAmount(2) / (float)cur_asset.Capacity,
						null,
						null));
					if (d_type == DialogMode.Upgrade) {
						storageString = cur_asset.Capacity.ToString(numberFormat);
					} else {
						storageString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), al_data.GetStoredAmount(1), cur_asset.Capacity);
					}
					todos.Add(generateValue(
						MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949347)),
						storageString,
						(float)(next_asset.Capacity - cur_asset.Capacity),
						(float)al_data.GetStoredAmount(1) / (float)cur_asset.Capacity,
						null,
						null));
					MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(container, new object[] { MessageFactory.LookupString(1648949322), MessageFactory.LookupString(1648890905) })).onClick = capCrystalInfo;
					MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(container, new object[] { MessageFactory.LookupString(1648949347), MessageFactory.LookupString(1648890905) })).onClick = capMithrilInfo;
				}
			}
			break;
		case 9:
			if (d_type != DialogMode.Upgrade || next_asset.Model.DefaultAttackInfo.Range > cur_asset.Model.DefaultAttackInfo.Range) {
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949275)),
					string.Format(Localization.Get(MessageFactory.LookupString(1648949260)), (cur_asset.Model.DefaultAttackInfo.Range / 2).ToString(numberFormat)),
					(float)((next_asset.Model.DefaultAttackInfo.Range - cur_asset.Model.DefaultAttackInfo.Range) / 2),
					0f,
					null,
					null));
				MineriaExtensions.GetChild<UILocalize>(container, new object[] { MessageFactory.LookupString(1648949275), MessageFactory.LookupString(1648935345) }).key = MessageFactory.LookupString(1648949290);
			}
			if (d_type != DialogMode.Upgrade || next_asset.Output > cur_asset.Output) {
				string rateString = TimeFormatter.FormatLocalized(MessageFactory.LookupString(1648950259), new object[] { cur_asset.Output });
				// In Info mode, the rate text also names the next level that increases output. The
				// scan starts one level above the current one and stops at the first higher
				// Output, for example "12 at level 5". No match leaves the text unchanged.
				if (d_type == DialogMode.Info) {
					long maxLevel = bld_data.MaxLevel;
					for (long level = bld_data.Level + 1L; level <= maxLevel; level++) {
						BuildingDefinition levelInfo = al_data.GetBuilding(bld_data.BuildingTypeId, level);
						if (levelInfo != null && levelInfo.Output > cur_asset.Output) {
							rateString += string.Format(MessageFactory.LookupString(1648950171), TimeFormatter.FormatLocalized(MessageFactory.LookupString(1648950195), new object[] { levelInfo.Output, level }));
							break;
						}
					}
				}
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949599)),
					rateString,
					(float)(next_asset.Output - cur_asset.Output),
					0f,
					null,
					null));
				MineriaExtensions.GetChild<UILocalize>(container, new object[] { MessageFactory.LookupString(1648949599), MessageFactory.LookupString(1648935345) }).key = MessageFactory.LookupString(1648950103);
			}
			if (d_type != DialogMode.Upgrade || next_asset.Capacity > cur_asset.Capacity) {
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648950143)),
					TimeFormatter.FormatLocalized(MessageFactory.LookupString(1648950034), new object[] { cur_asset.Capacity }),
					(float)(next_asset.Capacity - cur_asset.Capacity),
					0f,
					null,
					null));
				MineriaExtensions.GetChild<UILocalize>(container, new object[] { MessageFactory.LookupString(1648950143), MessageFactory.LookupString(1648935345) }).key = MessageFactory.LookupString(1648950072);
			}
			break;
		case 7:
		case 17:
			// The energy row is only filled when the building has an energy cap. The capacity row
			// after it is always shown for types 7 and 17.
			if (bld_data.HasEnergyCap) {
				string energyString;
				if (d_type == DialogMode.Upgrade) {
					energyString = (cur_asset.EnergyPoint / GameConstants.TimeToEnergyRatio).ToString(numberFormat);
				} else {
					energyString = string.Format(Localization.Get(MessageFactory.LookupString(1648948432)), (int)(bld_data.Energy / GameConstants.TimeToEnergyRatio), cur_asset.EnergyPoint / GameConstants.TimeToEnergyRatio);
				}
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648947252)),
					energyString,
					(next_asset.EnergyPoint - cur_asset.EnergyPoint) / GameConstants.TimeToEnergyRatio,
					(float)bld_data.Energy / (float)cur_asset.EnergyPoint,
					null,
					null));
			}
			todos.Add(generateValue(
				MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949599)),
				string.Format(MessageFactory.LookupString(1648939120), cur_asset.Capacity),
				(float)(next_asset.Capacity - cur_asset.Capacity),
				0f,
				null,
				null));
			if (bld_data.BuildingTypeId == 7L) {
				MineriaExtensions.GetChild<UILocalize>(container, new object[] { MessageFactory.LookupString(1648949599), MessageFactory.LookupString(1648935345) }).key = MessageFactory.LookupString(1648949953);
				// The handler is appended with +=. Each RefreshData creates a fresh prefab, so the
				// listener starts without this handler.
				MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(container, new object[] { MessageFactory.LookupString(1648947252), MessageFactory.LookupString(1648890905) })).onClick += showRechargeInfo;
				// For type 7, the output row includes the city's troop capacity only when viewing
				// the city in the Own mode in Info mode.
				if (al_data.ijo == SlotInfo.CityMode.Own && d_type == DialogMode.Info) {
					todos.Add(generateValue(
						MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648950143)),
						string.Format(MessageFactory.LookupString(1648949993), cur_asset.Output, TimeFormatter.FormatLocalized(MessageFactory.LookupString(1648949141), new object[] { al_data.TotalTroopCapacity })),
						(float)(next_asset.Output - cur_asset.Output),
						0f,
						null,
						null));
				} else {
					todos.Add(generateValue(
						MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648950143)),
						string.Format(MessageFactory.LookupString(1648889160), cur_asset.Output),
						(float)(next_asset.Output - cur_asset.Output),
						0f,
						null,
						null));
				}
				MineriaExtensions.GetChild<UILocalize>(container, new object[] { MessageFactory.LookupString(1648950143), MessageFactory.LookupString(1648935345) }).key = MessageFactory.LookupString(1648949894);
			} else {
				MineriaExtensions.GetChild<UILocalize>(container, new object[] { MessageFactory.LookupString(1648949599), MessageFactory.LookupString(1648935345) }).key = MessageFactory.LookupString(1648949844);
				MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(container, new object[] { MessageFactory.LookupString(1648947252), MessageFactory.LookupString(1648890905) })).onClick += showEnergyInfo;
				// For type 17, output is shown divided by 1000, so 2500 displays as 2.5. This is
				// why generateValue has a separate non-integer format for type 17.
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648950143)),
					string.Format(MessageFactory.LookupString(1648935783), cur_asset.Output / 1000f),
					(next_asset.Output - cur_asset.Output) / 1000f,
					0f,
					null,
					null));
				MineriaExtensions.GetChild<UILocalize>(container, new object[] { MessageFactory.LookupString(1648950143), MessageFactory.LookupString(1648935345) }).key = MessageFactory.LookupString(1648949885);
			}
			break;
		case 28:
			// Type 28 always shows DPS, attack type and range. The preference row is added only
			// when the preference is non-zero.
			todos.Add(generateValue(
				MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949791)),
				cur_asset.Model.DPS.ToString(MessageFactory.LookupString(1648949769)),
				next_asset.Model.DPS - cur_asset.Model.DPS,
				0f,
				null,
				null));
			todos.Add(generateValue(
				MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949808)),
				cur_asset.Model.AttackType_String,
				0f,
				0f,
				null,
				null));
			todos.Add(generateValue(
				MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949275)),
				string.Format(Localization.Get(MessageFactory.LookupString(1648949794)), cur_asset.Model.AttackTarget_String, (cur_asset.Model.DefaultAttackInfo.Range / 2).ToString(numberFormat)),
				(float)((next_asset.Model.DefaultAttackInfo.Range - cur_asset.Model.DefaultAttackInfo.Range) / 2),
				0f,
				null,
				null));
			if (cur_asset.Model.DefaultAttackInfo.Preference != 0) {
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648950769)),
					cur_asset.Model.AttackPreference_String,
					0f,
					0f,
					null,
					null));
			}
			break;
		default:
			if (bld_data.Info.Model.IsArmyStation) {
				if (al_data.ijo == SlotInfo.CityMode.Visit) {
					todos.Add(generateValue(MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949599)), PlayerState.Current.FormatCount(al_data.TotalTroopCount), 0f, 0f, null, null));
				} else {
					todos.Add(generateValue(MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949599)), al_data.TotalTroopCount.ToString(numberFormat), 0f, 0f, null, null));
				}
				MineriaExtensions.GetChild<UILocalize>(container, new object[] { MessageFactory.LookupString(1648949599), MessageFactory.LookupString(1648935345) }).key = MessageFactory.LookupString(1648949619);
			}
			break;
		}

		// Category 2 defense buildings add DPS in both modes. Attack type, range and preference
		// are added only in Info mode. Categories 1 and 2 add a points row in Info mode, with
		// different sprites.
		switch (cur_asset.Category) {
		case 2:
			if (cur_asset.IsDefense) {
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949791)),
					cur_asset.Model.DPS.ToString(MessageFactory.LookupString(1648949769)),
					next_asset.Model.DPS - cur_asset.Model.DPS,
					0f,
					null,
					null));
				if (d_type == DialogMode.Info) {
					todos.Add(generateValue(
						MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949808)),
						cur_asset.Model.AttackType_String,
						0f,
						0f,
						null,
						null));
					todos.Add(generateValue(
						MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648949275)),
						string.Format(Localization.Get(MessageFactory.LookupString(1648949794)), cur_asset.Model.AttackTarget_String, (cur_asset.Model.DefaultAttackInfo.Range / 2).ToString(numberFormat)),
						(float)((next_asset.Model.DefaultAttackInfo.Range - cur_asset.Model.DefaultAttackInfo.Range) / 2),
						0f,
						null,
						null));
					if (cur_asset.Model.DefaultAttackInfo.Preference != 0) {
						todos.Add(generateValue(
							MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648950769)),
							cur_asset.Model.AttackPreference_String,
							0f,
							0f,
							null,
							null));
					}
				}
			}
			if (d_type == DialogMode.Info) {
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648950754)),
					cur_asset.Cost.Points.ToString(numberFormat),
					(float)(next_asset.Cost.Points - cur_asset.Cost.Points),
					0f,
					MessageFactory.LookupString(1648942940),
					MessageFactory.LookupString(1648941911)));
			}
			break;
		case 1:
			if (d_type == DialogMode.Info) {
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648950754)),
					cur_asset.Cost.Points.ToString(numberFormat),
					(float)(next_asset.Cost.Points - cur_asset.Cost.Points),
					0f,
					MessageFactory.LookupString(1648949208),
					MessageFactory.LookupString(1648891669)));
			}
			break;
		}

		// The experience row appears in Upgrade mode only, and only when either level has non-zero
		// experience.
		if (d_type == DialogMode.Upgrade) {
			if (cur_asset.Experience != 0 || next_asset.Experience != 0) {
				todos.Add(generateValue(
					MineriaExtensions.GetChild(container, MessageFactory.LookupString(1648900876)),
					cur_asset.Experience.ToString(numberFormat),
					(float)(next_asset.Experience - cur_asset.Experience),
					0f,
					null,
					null));
			}
		}

		// Rows start at y = -48. The two storage rows and the resource row advance by 80, other
		// rows by 68. The block height is -12 - rowPos, so three ordinary rows give rowPos -252
		// and a height of 240.
		int rowPos = -48;
		for (int i = 0; i < todos.Count; i++) {
			Vector3 position = todos[i].transform.localPosition;
			position.y = rowPos;
			todos[i].transform.localPosition = position;
			string rowName = todos[i].name;
			if (rowName == MessageFactory.LookupString(1648949322) || rowName == MessageFactory.LookupString(1648949347) || rowName == MessageFactory.LookupString(1648948354)) {
				rowPos -= 80;
			} else {
				rowPos -= 68;
			}
		}
		returnValue.height = -12 - rowPos;
		return returnValue;
	}

	/// <param name="UIName">Row object.</param>
	/// <param name="presentValue">Present value.</param>
	/// <param name="addedValue">Added value.</param>
	/// <param name="capacityRatio">Fill ratio of the slider.</param>
	/// <param name="colorCode">Color code.</param>
	/// <param name="sliderColorCode">Slider color code.</param>
	private GameObject generateValue(GameObject UIName, string presentValue, float addedValue, float capacityRatio, string colorCode, string sliderColorCode) {
		// Fills one stat row and returns it so the caller can add it to the layout list. A null
		// row is ignored and returned as null.
		if (UIName != null) {
			UIName.SetActive(true);
			UILabel text = MineriaExtensions.GetChild<UILabel>(UIName, MessageFactory.LookupString(1648890882));
			UISlider slider = MineriaExtensions.GetChild<UISlider>(UIName, MessageFactory.LookupString(1648886668));
			// colorCode sets the sprite on the row itself. When the row has no sprite, it falls
			// back to the icon child.
			if (!string.IsNullOrEmpty(colorCode)) {
				UISprite node = UIName.GetComponent<UISprite>();
				if (node == null) {
					node = MineriaExtensions.GetChild<UISprite>(UIName, MessageFactory.LookupString(1648891477));
				}
				if (node != null) {
					node.spriteName = colorCode;
				}
			}
			if (slider != null) {
				// The fill ratio is clamped to 0..1, so over-full or negative values still draw a
				// valid bar.
				slider.value = Mathf.Clamp01(capacityRatio);
				if (!string.IsNullOrEmpty(sliderColorCode)) {
					UISprite sprite = slider.foregroundWidget.GetComponent<UISprite>();
					if (sprite != null) {
						sprite.spriteName = sliderColorCode;
					}
				}
				// In Upgrade mode the bar's fill is hidden, because the row shows current and
				// added values instead of a level.
				slider.foregroundWidget.gameObject.SetActive(d_type != DialogMode.Upgrade);
			}
			if (text != null) {
				// A delta is shown only in Upgrade mode and only when positive. Whole numbers
				// within 0.0001 use one format, so 5.0 uses the integral format. Fractions use a
				// type-17-specific format or a general one.
				if (addedValue > 0 && d_type == DialogMode.Upgrade) {
					if (System.Math.Abs(addedValue - System.Math.Floor(addedValue)) < 0.0001f) {
						text.text = string.Format(MessageFactory.LookupString(1648891830), presentValue, addedValue);
					} else if (bld_data.BuildingTypeId == 17L) {
						text.text = string.Format(MessageFactory.LookupString(1648950681), presentValue, addedValue);
					} else {
						text.text = string.Format(MessageFactory.LookupString(1648950708), presentValue, addedValue);
					}
				}
				else {
					text.text = presentValue;
				}
			}
		}

		return UIName;
	}
	#endregion

	#region Signal
	public static BuildingDialog CreateInfoDialog(SlotInfo data, Building data_b, int index) {
		// Every factory opens the same dialog prefab under the dialog root and differs only in
		// mode and arguments. CreateRepairAllDialog passes no building.
		return CreateDialog<BuildingDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648944649), DialogMode.Info, data, data_b, index);
	}

	public static BuildingDialog CreateUpgradeDialog(SlotInfo data, Building data_b, int index) {
		return CreateDialog<BuildingDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648944649), DialogMode.Upgrade, data, data_b, index);
	}

	public static BuildingDialog CreateRepairDialog(SlotInfo data, Building data_b, int index) {
		return CreateDialog<BuildingDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648944649), DialogMode.Repair, data, data_b, index);
	}

	public static BuildingDialog CreateRepairAllDialog(SlotInfo data, int index) {
		return CreateDialog<BuildingDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648944649), DialogMode.RepairAll, data, null, index);
	}

	public static BuildingDialog CreateAlmightyDialog(SlotInfo data, Building data_b, int index) {
		return CreateDialog<BuildingDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648944649), DialogMode.Almighty, data, data_b, index);
	}

	/// <summary>
	/// Generic button receiver when Info mode is clicked.
	/// </summary>
	/// <param name="button">Button.</param>
	private void eventListnerInfo(GameObject button) {
		// Opens a message dialog with the building's name and description. It is wired by
		// ShowInfoButton.
		MessageDialog2.Show(bld_data.Info.Name, bld_data.Info.Description);
	}

	/// <summary>
	/// Static handler used in Almighty mode. It shows fixed localized text and needs no building
	/// data.
	/// </summary>
	private static void showMaxLevelInfo(GameObject button) {
		MessageDialog2.Show(Localization.Get(MessageFactory.LookupString(1648950611)), Localization.Get(MessageFactory.LookupString(1648950644)));
	}

	private void BuildingDialogReq_Clicked(int buttonNumber) {
		// Only button 0 continues the upgrade. Any other button dismisses the notice without
		// action.
		if (buttonNumber == 0) {
			startUpgrade();
		}
	}

	private void upgradeInstantly() {
		// Issues the instant upgrade for the current building, then closes this dialog.
		al_data.InstantUpgradeBuilding(PlayerState.Current, bld_data);
		CloseDialog();
	}

	/// <summary>
	/// Popup opened from the level requirement panel in generateUpgradeCost.
	/// </summary>
	private static void showCityLevelInfo(GameObject button) {
		MessageDialog2.Show(Localization.Get(MessageFactory.LookupString(1648901347)), Localization.Get(MessageFactory.LookupString(1648937091)));
	}

	/// <summary>
	/// Popups shown from the energy row's button: this one for type 7, and showEnergyInfo for type
	/// 17.
	/// </summary>
	private void showRechargeInfo(GameObject btn) {
		MessageDialog2.Show(bld_data.Info.Name, Localization.Get(MessageFactory.LookupString(1648950550)));
	}

	private void showEnergyInfo(GameObject btn) {
		MessageDialog2.Show(bld_data.Info.Name, Localization.Get(MessageFactory.LookupString(1648950586)));
	}
	#endregion

	private sealed partial class AlmightyRowContext {
		/// <summary>
		/// The almighty upgrade row and its dialog, captured by generateAlmightyUpgrade so the
		/// row's click handler can reach both.
		/// </summary>
		internal GameObject Row;
		internal BuildingDialog Owner;

		private sealed class ButtonSpriteContext {
			/// <summary>
			/// Holds a sprite together with the almighty context it belongs to.
			/// </summary>
			internal UISprite Sprite;
			internal BuildingDialog.AlmightyRowContext Parent;
		}
	}

	private sealed partial class CostRowContext {
		/// <summary>
		/// Gem cost already rounded up by generateCostTime. The same value is shown on the gem
		/// button and kept for its handler.
		/// </summary>
		internal long RoundedCost;
		internal BuildingDialog Owner;
	}

	private sealed partial class UpgradeCostContext {
		/// <summary>
		/// Gem cost from GetNextLevelGemCost, set by generateUpgradeCost for the upgrade button
		/// handlers.
		/// </summary>
		internal long UpgradeCost;
		internal BuildingDialog Owner;
	}

	private sealed partial class BuildingTypeContext {
		/// <summary>
		/// Holds the gem cost passed to instantUpgradeReq_Clicked, despite the field's name, so
		/// OnNoticeClosed can hand it to instantUpgrade.
		/// </summary>
		internal long BuildingType;
		internal BuildingDialog Owner;
	}

	private sealed partial class UpgradeConfirmContext {
		/// <summary>
		/// The missing-item confirm dialog opened by instantUpgrade, kept so the context's callback
		/// can reach it.
		/// </summary>
		internal ConfirmDialog2 ConfirmDialog;
	}

	private sealed partial class ExecuteConfirmContext {
		/// <summary>
		/// The missing-item confirm dialog opened by startUpgrade, kept so the context's callback
		/// can reach it.
		/// </summary>
		internal ConfirmDialog2 ConfirmDialog;
	}

	/// <summary>
	/// One bonus line built by getBonusEntries. Either text can stay null when level data is
	/// missing or the building is capped, and formatBonus handles both cases.
	/// </summary>
	public sealed class UnitEntry {
		public BonusCalculator Unit;
		public string CurrentBonusText;
		public string NextBonusText;
	}
}
