public sealed partial class UnitDetailDialog : Mineria.GUI.UIDialog, Mineria.GUI.IHostedDialog
{
    /// <summary>
    /// The unit being shown; BackAction captures it so going back can rebuild this dialog for the
    /// same unit.
    /// </summary>
    private GridCell m_unit;
    /// <summary>
    /// The stats and skills panels are created in _InitializeDialog and released in _DestroyDialog
    /// before the base teardown.
    /// </summary>
    private UnitStatsPanel m_statsPanel;
    private UnitSkillsPanel m_skillsPanel;
    public UnitDetailDialog()
    {
    }
    public bool OnBack(Mineria.GUI.IHostingDialog host)
    {
        return true;
    }
    /// <summary>
    /// When the host removes this dialog, the dialog disposes itself.
    /// </summary>
    public void OnRemoved(Mineria.GUI.IHostingDialog host, Mineria.GUI.IHostedDialog dialog)
    {
        Dispose();
    }
    public Mineria.GUI.UIDialog Dialog
    {
        get
        {
            return this;
        }
    }
    /// <summary>
    /// Returns a new back action on each read. It captures the current m_unit in a
    /// BackActionContext, whose CreateDialog rebuilds this dialog, and passes this dialog's type.
    /// </summary>
    public Mineria.GUI.IHostedDialogBackAction BackAction
    {
        get
        {
            return new Mineria.GUI.SimpleGoBackAction(new Mineria.GUI.SimpleGoBackAction.CreateHostedDialogHandler(new UnitDetailDialog.BackActionContext(){unit = m_unit}.CreateDialog), GetType());
        }
    }
    /// <summary>
    /// Fills the whole dialog for one unit. It sets the host title, builds the upgrade box, creates
    /// the stats and skills panels, and fills the info panel with bonus and base values. It also
    /// fills the strong-against and weak-against lists. LevelUpContext carries the unit and this
    /// dialog to the level-up click handler.
    /// </summary>
    private void _InitializeDialog(GridCell unit)
    {
        UIWidget panel;
        GridCell other;
        BuildingDefinition building;
        UnitDetailDialog.LevelUpContext context = new UnitDetailDialog.LevelUpContext();
        context.unit = unit;
        context.owner = this;
        _host.Title = context.unit.Name;
        m_unit = context.unit;
        UIWidget upgradeBox = MineriaExtensions.GetChild<UIWidget>(DialogObject, new object[]{
            MessageFactory.LookupString(1648894722),
            MessageFactory.LookupString(1648886767),
            MessageFactory.LookupString(1648938401)
        });
        // Upgrade box and info panel are both placed at half the host's view height.
        upgradeBox.transform.localPosition = new UnityEngine.Vector3(0f, _host.ViewRect.height / 2f, 0f);
        MineriaExtensions.GetChild<UILabel>(upgradeBox, new object[]{
            MessageFactory.LookupString(1648947449),
            MessageFactory.LookupString(1648912409)
        }).text = m_unit.Name;
        // The level-up button is active only when the level is below both the grade's level cap
        // and the type's maximum level. At level 9 with caps 10 and 12, the button shows level 10.
        // Otherwise the button is hidden and a replacement child is shown.
        if (m_unit.Level < NotificationList.Current.GetLevelCap(m_unit.Grade) && m_unit.Level < CurrencyList.Current.GetMaxLevel(m_unit.TypeId))
        {
            MineriaExtensions.GetChild<UILabel>(upgradeBox, new object[]{
                MessageFactory.LookupString(1648947449),
                MessageFactory.LookupString(1648969287),
                MessageFactory.LookupString(1648886201)
            }).text = TimeFormatter.Format(MessageFactory.LookupString(1648969330), new object[]{
                m_unit.Level + 1
            });
            MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(upgradeBox, new object[]{
                MessageFactory.LookupString(1648947449),
                MessageFactory.LookupString(1648969287)
            })).onClick = new UIEventListener.VoidDelegate(context.OnLevelUpClick);
        }
        else
        {
            MineriaExtensions.GetChild(upgradeBox, new object[]{
                MessageFactory.LookupString(1648947449),
                MessageFactory.LookupString(1648969287)
            }).SetActive(false);
            MineriaExtensions.GetChild(upgradeBox, new object[]{
                MessageFactory.LookupString(1648947449),
                MessageFactory.LookupString(1648967692)
            }).SetActive(true);
        }
        m_statsPanel = new UnitStatsPanel(MineriaExtensions.GetChild<UIWidget>(DialogObject, new object[]{
            MessageFactory.LookupString(1648894722),
            MessageFactory.LookupString(1648938401),
            MessageFactory.LookupString(1648898131)
        }));
        m_statsPanel.SetUnit(context.unit);
        m_skillsPanel = new UnitSkillsPanel(MineriaExtensions.GetChild<UIWidget>(DialogObject, new object[]{
            MessageFactory.LookupString(1648894722),
            MessageFactory.LookupString(1648938401),
            MessageFactory.LookupString(1648896041)
        }));
        m_skillsPanel.SetUnit(context.unit);
        // Places the skills panel below the stats panel, lower by the stats height plus a 40-unit
        // gap. Stats at y 0 with height 300 put skills at y -340.
        m_skillsPanel.GetWidget().transform.localPosition = m_statsPanel.GetWidget().transform.localPosition - UnityEngine.Vector3.up * (float)(m_statsPanel.GetWidget().height + 40);
        panel = MineriaExtensions.GetChild<UIWidget>(DialogObject, new object[]{
            MessageFactory.LookupString(1648894796),
            MessageFactory.LookupString(1648945608)
        });
        panel.transform.localPosition = new UnityEngine.Vector3(0f, _host.ViewRect.height / 2f, 0f);
        MineriaExtensions.GetChild<UILabel>(panel, new object[]{
            MessageFactory.LookupString(1648925580),
            MessageFactory.LookupString(1648912409)
        }).text = m_unit.Name;
        MineriaExtensions.GetChild<UILabel>(panel, new object[]{
            MessageFactory.LookupString(1648925580),
            MessageFactory.LookupString(1648912454)
        }).text = TimeFormatter.Format(MessageFactory.LookupString(1648943427), new object[]{
            m_unit.Level
        });
        MineriaExtensions.GetChild<Mineria.GUI.UIPrefabLoader>(panel, new object[]{
            MessageFactory.LookupString(1648925580)
        }).Prefab = m_unit.ArmyViewInfo.PrefabName;
        panel = MineriaExtensions.GetChild<UIWidget>(panel, new object[]{
            MessageFactory.LookupString(1648969235)
        });
        // Info panel width is the screen width minus a fixed 824 units.
        panel.width = (int)(ScreenInfo.GetSize().x - 824f);
        // A positive bonus is shown as a percentage, so 0.25 becomes 25. A zero or negative bonus
        // gets placeholder text in gray. Defense and health use the same pattern below.
        if (m_unit.AttackBonus > 0f)
        {
            MineriaExtensions.GetChild<UILabel>(panel, new object[]{
                MessageFactory.LookupString(1648949791),
                MessageFactory.LookupString(1648896012)
            }).text = string.Format(MessageFactory.LookupString(1648943992), m_unit.AttackBonus * 100f);
        }
        else
        {
            MineriaExtensions.GetChild<UILabel>(panel, new object[]{
                MessageFactory.LookupString(1648949791),
                MessageFactory.LookupString(1648896012)
            }).text = MessageFactory.LookupString(1648969220);
            MineriaExtensions.GetChild<UILabel>(panel, new object[]{
                MessageFactory.LookupString(1648949791),
                MessageFactory.LookupString(1648896012)
            }).color = UnityEngine.Color.gray;
        }
        // Base values divide the boosted stat by 1 plus the bonus, which removes the bonus. An
        // Attack_Power of 150 with an AttackBonus of 0.5 shows 100. Suicide units show attack
        // power and switch the caption's localization key; all others show DPS.
        if (m_unit.Stats.IsSuicide)
        {
            MineriaExtensions.GetChild<UILabel>(panel, new object[]{
                MessageFactory.LookupString(1648949791),
                MessageFactory.LookupString(1648895549)
            }).text = ((float)m_unit.Stats.Attack_Power / (1f + m_unit.AttackBonus)).ToString(MessageFactory.LookupString(1648949769));
            MineriaExtensions.GetChild<UILocalize>(panel, new object[]{
                MessageFactory.LookupString(1648949791),
                MessageFactory.LookupString(1648912409)
            }).key = MessageFactory.LookupString(1648969231);
        }
        else
        {
            MineriaExtensions.GetChild<UILabel>(panel, new object[]{
                MessageFactory.LookupString(1648949791),
                MessageFactory.LookupString(1648895549)
            }).text = (m_unit.Stats.DPS / (1f + m_unit.AttackBonus)).ToString(MessageFactory.LookupString(1648949769));
        }
        if (m_unit.HealthBonus > 0f)
        {
            MineriaExtensions.GetChild<UILabel>(panel, new object[]{
                MessageFactory.LookupString(1648947209),
                MessageFactory.LookupString(1648896012)
            }).text = string.Format(MessageFactory.LookupString(1648943992), m_unit.HealthBonus * 100f);
        }
        else
        {
            MineriaExtensions.GetChild<UILabel>(panel, new object[]{
                MessageFactory.LookupString(1648947209),
                MessageFactory.LookupString(1648896012)
            }).text = MessageFactory.LookupString(1648969220);
            MineriaExtensions.GetChild<UILabel>(panel, new object[]{
                MessageFactory.LookupString(1648947209),
                MessageFactory.LookupString(1648896012)
            }).color = UnityEngine.Color.gray;
        }
        MineriaExtensions.GetChild<UILabel>(panel, new object[]{
            MessageFactory.LookupString(1648947209),
            MessageFactory.LookupString(1648895549)
        }).text = (m_unit.Stats.Health / (1f + m_unit.HealthBonus)).ToString(MessageFactory.LookupString(1648886847));
        if (m_unit.DefenseBonus > 0f)
        {
            MineriaExtensions.GetChild<UILabel>(panel, new object[]{
                MessageFactory.LookupString(1648969255),
                MessageFactory.LookupString(1648896012)
            }).text = string.Format(MessageFactory.LookupString(1648943992), m_unit.DefenseBonus * 100f);
        }
        else
        {
            MineriaExtensions.GetChild<UILabel>(panel, new object[]{
                MessageFactory.LookupString(1648969255),
                MessageFactory.LookupString(1648896012)
            }).text = MessageFactory.LookupString(1648969220);
            MineriaExtensions.GetChild<UILabel>(panel, new object[]{
                MessageFactory.LookupString(1648969255),
                MessageFactory.LookupString(1648896012)
            }).color = UnityEngine.Color.gray;
        }
        MineriaExtensions.GetChild<UILabel>(panel, new object[]{
            MessageFactory.LookupString(1648969255),
            MessageFactory.LookupString(1648895549)
        }).text = ((float)m_unit.Stats.Defense / (1f + m_unit.DefenseBonus)).ToString(MessageFactory.LookupString(1648886847));
        System.Collections.Generic.List<string> strongAgainst = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> weakAgainst = new System.Collections.Generic.List<string>();
        // Each index of eev is looked up as a cell, and only categories 7 and 21 are compared. A
        // unit counts as strong if this unit hits it harder than its default attack, or it hits
        // this unit weaker than its own default. Weak is checked only when strong is not and uses
        // the opposite comparisons. Equal powers both ways put a unit in neither list.
        for (int i = 0; i < CurrencyList.Current.eev.Length; i++)
        {
            other = PlayerState.Current.GetCell(i, 0);
            if (other.Info.Category == 7L || other.Info.Category == 21L)
            {
                if (m_unit.Stats.DefaultAttackInfo.Power < m_unit.Stats.GetPowerAgainst(StatHelper.GetTargetType(other.TypeId)) || other.Stats.DefaultAttackInfo.Power > other.Stats.GetPowerAgainst(StatHelper.GetTargetType(m_unit.TypeId)))
                {
                    strongAgainst.Add(other.Name);
                }
                else if (m_unit.Stats.DefaultAttackInfo.Power > m_unit.Stats.GetPowerAgainst(StatHelper.GetTargetType(other.TypeId)) || other.Stats.DefaultAttackInfo.Power < other.Stats.GetPowerAgainst(StatHelper.GetTargetType(m_unit.TypeId)))
                {
                    weakAgainst.Add(other.Name);
                }
            }
        }
        // Buildings get the same test, using each building's target type and model as fetched by
        // GetBuilding(j, 1); null entries are skipped.
        for (int j = 0; j < ChestList.Current.Buildings.Length; j++)
        {
            building = ChestList.Current.GetBuilding((long)j, 1L);
            if (building != null)
            {
                if (m_unit.Stats.DefaultAttackInfo.Power < m_unit.Stats.GetPowerAgainst(building.TargetType) || building.Model.DefaultAttackInfo.Power > building.Model.GetPowerAgainst(StatHelper.GetTargetType(m_unit.TypeId)))
                {
                    strongAgainst.Add(building.Name);
                }
                else if (m_unit.Stats.DefaultAttackInfo.Power > m_unit.Stats.GetPowerAgainst(building.TargetType) || building.Model.DefaultAttackInfo.Power < building.Model.GetPowerAgainst(StatHelper.GetTargetType(m_unit.TypeId)))
                {
                    weakAgainst.Add(building.Name);
                }
            }
        }
        UIWidget strongBox = this.FillNameList(strongAgainst, MineriaExtensions.GetChild(panel, new object[]{
            MessageFactory.LookupString(1648970197)
        }));
        UIWidget weakBox = this.FillNameList(weakAgainst, MineriaExtensions.GetChild(panel, new object[]{
            MessageFactory.LookupString(1648970176)
        }));
        // Places the weak box below the strong box by half their combined heights. The panel then
        // grows by their combined height minus 256, which is the two boxes' minimum height of 128
        // each.
        weakBox.transform.localPosition = strongBox.transform.localPosition - UnityEngine.Vector3.up * (float)((strongBox.height + weakBox.height) / 2);
        panel.height += strongBox.height + weakBox.height - 256;
    }
    /// <summary>
    /// Joins the names with a separator that goes only between entries, then puts the text in the
    /// box's nested label. The box height becomes the label's printed height plus 48, but never
    /// under 128. The box is moved down by its height above 128: a printed height of 200 gives 248
    /// and a shift of 120.
    /// </summary>
    private UIWidget FillNameList(System.Collections.Generic.List<string> names, UnityEngine.GameObject box)
    {
        string text = string.Empty;
        for (int i = 0; i < names.Count; i++)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text += MessageFactory.LookupString(1648970189);
            }
            text += names[i];
        }
        UILabel label = MineriaExtensions.GetChild<UILabel>(box, new object[]{
            MessageFactory.LookupString(1648894722),
            MessageFactory.LookupString(1648918057)
        });
        label.text = text;
        UIWidget widget = box.GetComponent<UIWidget>();
        widget.height = (int)UnityEngine.Mathf.Max(128f, label.printedSize.y + 48f);
        widget.transform.localPosition -= UnityEngine.Vector3.up * (float)(widget.height - 128);
        return widget;
    }
    protected override void _DestroyDialog()
    {
        PrefabUtils.ReleaseObject<UnitStatsPanel>(ref m_statsPanel);
        PrefabUtils.ReleaseObject<UnitSkillsPanel>(ref m_skillsPanel);
        base._DestroyDialog();
    }
    /// <summary>
    /// Clears any light-dismiss dialogs, shows a full-screen host and hosts the detail dialog in it
    /// through OpenHosted.
    /// </summary>
    public static UnitDetailDialog OpenFullScreen(GridCell unit)
    {
        Mineria.GUI.UIDialog.ClearLightDismissDialogs();
        ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowRed();
        return OpenHosted(host, unit);
    }
    /// <summary>
    /// Creates the dialog with the unit for the given host and then hands it to the host; the
    /// dialog is returned after both steps.
    /// </summary>
    public static UnitDetailDialog OpenHosted(Mineria.GUI.IHostingDialog host, GridCell unit)
    {
        UnitDetailDialog dialog = Mineria.GUI.UIDialog.CreateDialog<UnitDetailDialog>(host, MessageFactory.LookupString(1648969385), unit);
        host.HostDialog(dialog);
        return dialog;
    }
    private sealed partial class BackActionContext
    {
        /// <summary>
        /// Unit captured when BackAction is read; CreateDialog uses it to reopen details for that
        /// unit.
        /// </summary>
        internal GridCell unit;
        public BackActionContext()
        {
        }
    }
    private sealed partial class LevelUpContext
    {
        /// <summary>
        /// The unit and owning dialog captured in _InitializeDialog for the level-up click handler.
        /// </summary>
        internal GridCell unit;
        internal UnitDetailDialog owner;
        public LevelUpContext()
        {
        }
    }
}
