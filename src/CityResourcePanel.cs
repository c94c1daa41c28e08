/// <summary>
/// Builds a city resource summary inside a given control: one loot panel with the main city hall's
/// stored totals, then crystal, mithril and gold panels with each resource's production rate,
/// storage and protected storage from PlayerState.Current.MainCity. The constructor sizes the
/// container from the screen size and fills the panels. It then stacks them vertically and sets the
/// container height to fit. An info button inside the loot panel opens a fixed message.
/// _DisposeInternal releases the four panels before the base disposal runs.
/// </summary>
public sealed class CityResourcePanel : Mineria.GUI.UIControl
{
    /// <summary>
    /// The four panels are created in the constructor from named children of the total widget and
    /// released together in _DisposeInternal.
    /// </summary>
    private ResourcePanel lootPanel;
    private ResourcePanel crystalPanel;
    private ResourcePanel mithrilPanel;
    private ResourcePanel goldPanel;

    /// <summary>
    /// Created on first construction and then shared by every instance, so all info buttons point
    /// to the same static handler.
    /// </summary>
    private static UIEventListener.VoidDelegate infoClickHandler;
    public CityResourcePanel(UnityEngine.GameObject control, Mineria.GUI.UIDialog owner)
    : base(MessageFactory.LookupString(1648895472), control) {
        long all_cash;
        long all_mineral;
        long all_gold;
        UnityEngine.Vector2 screen_size = ScreenInfo.GetSize();
        UIWidget total_ui = MineriaExtensions.GetChild<UIWidget>(UIObject, MessageFactory.LookupString(1648918057));
        // The container leaves 580 units of screen width unused; a 1280-wide screen gives a
        // 700-wide container.
        total_ui.width = (int) (screen_size.x - 580.0f);
        ((UnityEngine.Component) total_ui).transform.localPosition = new UnityEngine.Vector3(0.0f, (screen_size.y - 128.0f) / 2.0f, 0.0f);

        // Each panel wraps a named child found under the total widget.
        lootPanel = new ResourcePanel(MineriaExtensions.GetChild<UIWidget>((UnityEngine.MonoBehaviour) total_ui, new object[1]{MessageFactory.LookupString(1648915957)}));
        crystalPanel = new ResourcePanel(MineriaExtensions.GetChild<UIWidget>((UnityEngine.MonoBehaviour) total_ui, new object[1]{MessageFactory.LookupString(1648915769)}));
        mithrilPanel = new ResourcePanel(MineriaExtensions.GetChild<UIWidget>((UnityEngine.MonoBehaviour) total_ui, new object[1]{MessageFactory.LookupString(1648915665)}));
        goldPanel = new ResourcePanel(MineriaExtensions.GetChild<UIWidget>((UnityEngine.MonoBehaviour) total_ui, new object[1]{MessageFactory.LookupString(1648915679)}));

        UIWidget loot_widget = lootPanel.GetContainer();
        // Panels are 70 narrower than the container, so a 700-wide container gives 630-wide
        // panels.
        int width = total_ui.width - 70;
        goldPanel.GetContainer().width = width;
        mithrilPanel.GetContainer().width = width;
        crystalPanel.GetContainer().width = width;
        loot_widget.width = width;
        // The info button is a child of the loot panel's container, not of the total widget.
        UIEventListener info_listener = MineriaExtensions.GetEventListener(MineriaExtensions.GetChild((UnityEngine.MonoBehaviour) lootPanel.GetContainer(), new object[1]{MessageFactory.LookupString(1648890905)}));
        if ((object) CityResourcePanel.infoClickHandler == null)
            CityResourcePanel.infoClickHandler = new UIEventListener.VoidDelegate(CityResourcePanel.OnInfoClicked);
        info_listener.onClick = CityResourcePanel.infoClickHandler;

        // Loot totals stay 0 unless the main city's city hall has loot.
        all_cash = 0;
        all_mineral = 0;
        all_gold = 0;

        SlotInfo loot_info = PlayerState.Current.MainCity;
        if (loot_info.CityHall.Loot != null) {
            all_cash = loot_info.CityHall.Loot.Crystal;
            all_mineral = loot_info.CityHall.Loot.Mithril;
            all_gold = loot_info.CityHall.Loot.Gold;
        }

        // One dictionary is reused for all four panels. The crystal, mithril and gold groups use
        // the same three label keys, so the Clear calls between groups keep Add from throwing on a
        // duplicate key.
        System.Collections.Generic.Dictionary<string, string> info = new System.Collections.Generic.Dictionary<string, string>();
        // Every figure in the panel is formatted with the same looked-up format string.
        info.Add(Localization.Get(MessageFactory.LookupString(1648895376)), loot_info.CrystalProductionRate.ToString(MessageFactory.LookupString(1648886847)));
        info.Add(Localization.Get(MessageFactory.LookupString(1648895413)), loot_info.CrystalStorage.ToString(MessageFactory.LookupString(1648886847)));
        info.Add(Localization.Get(MessageFactory.LookupString(1648895321)), loot_info.CrystalStorageProtected.ToString(MessageFactory.LookupString(1648886847)));
        crystalPanel.SetFigures(info);
        info.Clear();
        info.Add(Localization.Get(MessageFactory.LookupString(1648895376)), loot_info.MithrilProductionRate.ToString(MessageFactory.LookupString(1648886847)));
        info.Add(Localization.Get(MessageFactory.LookupString(1648895413)), loot_info.MithrilStorage.ToString(MessageFactory.LookupString(1648886847)));
        info.Add(Localization.Get(MessageFactory.LookupString(1648895321)), loot_info.MithrilStorageProtected.ToString(MessageFactory.LookupString(1648886847)));
        mithrilPanel.SetFigures(info);
        info.Clear();
        info.Add(Localization.Get(MessageFactory.LookupString(1648895376)), loot_info.GoldProductionRate.ToString(MessageFactory.LookupString(1648886847)));
        info.Add(Localization.Get(MessageFactory.LookupString(1648895413)), loot_info.GoldStorage.ToString(MessageFactory.LookupString(1648886847)));
        info.Add(Localization.Get(MessageFactory.LookupString(1648895321)), loot_info.GoldStorageProtected.ToString(MessageFactory.LookupString(1648886847)));
        goldPanel.SetFigures(info);
        info.Clear();
        // The loot panel gets the three totals read above, which are 0 when the city hall had no
        // loot.
        info.Add(Localization.Get(MessageFactory.LookupString(1648895310)), all_cash.ToString(MessageFactory.LookupString(1648886847)));
        info.Add(Localization.Get(MessageFactory.LookupString(1648895342)), all_mineral.ToString(MessageFactory.LookupString(1648886847)));
        info.Add(Localization.Get(MessageFactory.LookupString(1648895246)), all_gold.ToString(MessageFactory.LookupString(1648886847)));
        lootPanel.SetFigures(info);

        // Layout
        int offset_y = -56;
        ((UnityEngine.Component) lootPanel.GetContainer()).transform.localPosition = new UnityEngine.Vector3(0.0f, (float) offset_y, 0.0f);
        // Panels stack downward from y = -56 with a 20-unit gap, and each step subtracts the
        // current panel's height. With four 100-high panels they sit at -56, -176, -296 and -416,
        // and offset_y ends at -536. Layout runs after every SetFigures call and reads each
        // container's height at that point.
        offset_y -= lootPanel.GetContainer().height + 20;
        ((UnityEngine.Component) crystalPanel.GetContainer()).transform.localPosition = new UnityEngine.Vector3(0.0f, (float) offset_y, 0.0f);
        offset_y -= crystalPanel.GetContainer().height + 20;
        ((UnityEngine.Component) mithrilPanel.GetContainer()).transform.localPosition = new UnityEngine.Vector3(0.0f, (float) offset_y, 0.0f);
        offset_y -= mithrilPanel.GetContainer().height + 20;
        ((UnityEngine.Component) goldPanel.GetContainer()).transform.localPosition = new UnityEngine.Vector3(0.0f, (float) offset_y, 0.0f);
        offset_y -= goldPanel.GetContainer().height + 20;
        // The container height is 32 minus the final offset; in the example above that is 32 -
        // (-536) = 568.
        total_ui.height = 32 - offset_y;
    }

    /// <summary>
    /// Releases all four panels through their references, then lets the base class finish disposal.
    /// </summary>
    protected override void _DisposeInternal() {
        PrefabUtils.ReleaseObject<ResourcePanel>(ref lootPanel);
        PrefabUtils.ReleaseObject<ResourcePanel>(ref crystalPanel);
        PrefabUtils.ReleaseObject<ResourcePanel>(ref mithrilPanel);
        PrefabUtils.ReleaseObject<ResourcePanel>(ref goldPanel);

        base._DisposeInternal();
    }

    /// <summary>
    /// Static so that it can back the cached shared delegate. It ignores the sender and shows one
    /// localized title and message.
    /// </summary>
    private static void OnInfoClicked(UnityEngine.GameObject sender) {
        MessageDialog2.Show(Localization.Get(MessageFactory.LookupString(1648895277)), Localization.Get(MessageFactory.LookupString(1648895178)));
    }
}
