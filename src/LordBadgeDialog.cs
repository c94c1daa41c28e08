/*
 * Builds a grid of shortcut buttons from a bit mask. Each tested bit adds a ShopButton with a
 * label, an icon name, a badge count and a click handler, and the 0x40 bit adds two buttons.
 * ShowDialog and ShowFullScreen create the dialog with a LordBadgeArgs and host it. The back
 * action rebuilds the dialog from those same args, so returning to it shows the same buttons for
 * the same lord.
 */
using UnityEngine;
using Mineria.GUI;
using ServiceHub.GUI.Dialog;
using ServiceHub.Model;

public sealed class LordBadgeDialog : ScrollableGridDialog
{
    public override IHostedDialogBackAction BackAction
    {
        // Builds a new action on each read. Going back calls CreateGoBackDialog, which reuses the
        // stored args.
        get { return new SimpleGoBackAction(CreateGoBackDialog, GetType()); }
    }

    protected override void _InitializeBadges(GameObject prefab_ui, object data)
    {
        // data must be a LordBadgeArgs. Any other type fails the cast, and null fails at the next
        // line.
        _data = (LordBadgeArgs)data;
        _badgeFlags = _data.Flags;
        _targetInfo = _data.Lord;
        SetTitle(Localization.Get("S_12_004_001"));
        Layout = default(LayoutMode);
        FixedCellSpacing = true;
        IsCompact = false;
        ShowResourceHeader = false;
        // One variable is reused for every button. Buttons appear in code order, not bit order:
        // 0x10, 4, 2, 1, 8, 0x40 (two buttons), 0x20. For example, flags 0x15 give the shop, then
        // buildings, then officers.
        ShopButton badgeList = null;
        // The shop button needs both the 0x10 bit and a player whose shop is not disabled.
        if ((_badgeFlags & 0x10) > 0 && (!PlayerState.Current.ShopDisabled))
        {
            badgeList = new ShopButton(prefab_ui);
            badgeList.fbf(Localization.Get("S_09_018_032"));
            badgeList.UIObject.GetComponent<UIPrefabLoader>().Scale = Vector3.one * 0.4f;
            badgeList.fbg("Black");
            MineriaExtensions.GetEventListener(badgeList.UIObject).onClick = OnClickToOpenGoldShop;
            string promotionText = null;
            // Starting at -1 lets any non-negative Rank win. The strict comparison below keeps the
            // first promotion on a tie.
            int highestStatTypeId = -1;
            foreach (StoreProduct promotion in MatchHistory.Current.itd)
            {
                // Only unexpired promotions with a non-empty subcategory compete. The highest Rank
                // among them supplies the bubble text.
                if (!promotion.IsExpired)
                {
                    if (!string.IsNullOrEmpty(promotion.StoreSubcategory))
                    {
                        if (promotion.Rank > highestStatTypeId)
                        {
                            highestStatTypeId = promotion.Rank;
                            promotionText = Localization.Get(promotion.StoreSubcategory);
                        }
                    }
                }
            }
            // When no promotion qualifies, any active sale event falls back to a generic sale
            // text.
            if (string.IsNullOrEmpty(promotionText))
            {
                if (MatchHistory.Current.IsAnySaleEventActive)
                    promotionText = Localization.Get("S_12_016_001");
            }
            // The sale bubble is switched on only when some text was found. Otherwise it is left
            // as the prefab has it.
            if (!string.IsNullOrEmpty(promotionText))
            {
                MineriaExtensions.GetChild(badgeList.UIObject, "Bubble_SaleEvent").SetActive(value: true);
                MineriaExtensions.GetChild<UILabel>(badgeList.UIObject, new object[2] { "Bubble_SaleEvent", "Label" }).text = promotionText;
            }
            Controls.Add(badgeList);
        }
        if ((_badgeFlags & 4) > 0)
        {
            badgeList = new ShopButton(prefab_ui);
            badgeList.fbf(Localization.Get("S_09_014_003"));
            badgeList.UIObject.GetComponent<UIPrefabLoader>().Scale = Vector3.one * 0.46f;
            badgeList.fbg("Tree");
            // The badge number is the building count of the player's main city. The hero and
            // officer buttons below count the same city.
            badgeList.Badge.SetCount(GameContext.Current.CountBuildings(PlayerState.Current.MainCity));
            MineriaExtensions.GetEventListener(badgeList.UIObject).onClick = BuildingInfo;
            Controls.Add(badgeList);
        }
        if ((_badgeFlags & 2) > 0)
        {
            badgeList = new ShopButton(prefab_ui);
            badgeList.fbf(Localization.Get("S_05_004_002"));
            badgeList.fbg("People");
            badgeList.Badge.SetCount(GameContext.Current.CountHeroes(PlayerState.Current.MainCity));
            MineriaExtensions.GetEventListener(badgeList.UIObject).onClick = HeroInfo;
            Controls.Add(badgeList);
        }
        if ((_badgeFlags & 1) > 0)
        {
            badgeList = new ShopButton(prefab_ui);
            badgeList.fbf(Localization.Get("S_09_014_008"));
            badgeList.fbg("OfficialAppointment");
            badgeList.Badge.SetCount(GameContext.Current.CountOfficers(PlayerState.Current.MainCity));
            MineriaExtensions.GetEventListener(badgeList.UIObject).onClick = OfficerInfo;
            Controls.Add(badgeList);
        }
        if ((_badgeFlags & 8) > 0)
        {
            badgeList = new ShopButton(prefab_ui);
            badgeList.fbf(Localization.Get("S_09_014_010"));
            badgeList.fbg("Tactic_Icon_Setting");
            badgeList.Badge.SetCount(GameContext.Current.CountOffenseTactics());
            MineriaExtensions.GetEventListener(badgeList.UIObject).onClick = OffenseTacticSetting;
            Controls.Add(badgeList);
        }
        if ((_badgeFlags & 0x40) > 0)
        {
            badgeList = new ShopButton(prefab_ui);
            badgeList.fbf(Localization.Get("S_09_018_003"));
            badgeList.fbg("AmountSpeed");
            // The unseen-item type used for this count, 2, is the same type
            // ResourceSpeedUpItemInfo opens. SpeedUpItemInfo likewise pairs with type 6.
            badgeList.Badge.SetCount(GameContext.Current.CountUnseenOfType(2));
            MineriaExtensions.GetEventListener(badgeList.UIObject).onClick = ResourceSpeedUpItemInfo;
            Controls.Add(badgeList);
            badgeList = new ShopButton(prefab_ui);
            badgeList.fbf(Localization.Get("S_09_018_004"));
            badgeList.fbg("AmountBoost");
            badgeList.Badge.SetCount(GameContext.Current.CountUnseenOfType(6));
            MineriaExtensions.GetEventListener(badgeList.UIObject).onClick = SpeedUpItemInfo;
            Controls.Add(badgeList);
        }
        if ((_badgeFlags & 0x20) > 0)
        {
            badgeList = new ShopButton(prefab_ui);
            badgeList.fbf(Localization.Get("S_09_018_009"));
            badgeList.fbg("Book");
            badgeList.Badge.SetCount(GameContext.Current.CountDevelopmentBooks());
            MineriaExtensions.GetEventListener(badgeList.UIObject).onClick = DevelopmentBookInfo;
            Controls.Add(badgeList);
        }
    }
    public static LordBadgeDialog ShowDialog(IHostingDialog host, int badgeFlags, LordInfo targetInfo)
    {
        // Packs flags and lord into LordBadgeArgs, which arrives as the data argument of
        // _InitializeBadges.
        LordBadgeDialog dialog = UIDialog.CreateDialog<LordBadgeDialog>(host, "T_AllCityInfoPopup", new LordBadgeArgs
        {
            Flags = badgeFlags,
            Lord = targetInfo
        });
        host.HostDialog(dialog);
        return dialog;
    }
    
    public static LordBadgeDialog ShowFullScreen(int badgeFlags, LordInfo targetInfo)
    {
        // Opens a new full-screen host and then delegates to ShowDialog.
        FullScreenDialog host = FullScreenDialog.ShowBlue();
        return ShowDialog(host, badgeFlags, targetInfo);
    }
    
    private IHostedDialog CreateGoBackDialog(IHostingDialog host, IHostedDialog parentBadgeDialog)
    {
        // Passes the stored args again, so the rebuilt dialog gets the same flags and lord.
        return UIDialog.CreateDialog<LordBadgeDialog>(host, "T_AllCityInfoPopup", _data);
    }
    
    private void OnClickToOpenGoldShop(GameObject dialog)
    {
        ShopDialog.Show(_host);
    }
    
    private void BuildingInfo(GameObject dialog)
    {
        CityTabs.Open(_host, 1);
    }
    
    private void HeroInfo(GameObject dialog)
    {
        CityTabs.Open(_host, 2);
    }
    
    private void OfficerInfo(GameObject dialog)
    {
        CityTabs.Open(_host, 0);
    }
    
    private void OffenseTacticSetting(GameObject dialog)
    {
        // Each of the lord-specific handlers passes _targetInfo, the lord this dialog was opened
        // for.
        OffenseTactics.Open(_host, _targetInfo);
    }
    
    private void ResourceSpeedUpItemInfo(GameObject dialog)
    {
        ItemListDialog2.Open(_host, 2, -1, _targetInfo, DialogType.ViewMode.Shop);
    }
    
    private void SpeedUpItemInfo(GameObject dialog)
    {
        ItemListDialog2.Open(_host, 6, -1, _targetInfo, DialogType.ViewMode.Shop);
    }
    
    private void DevelopmentBookInfo(GameObject dialog)
    {
        DevelopmentBooks.Open(_host, _targetInfo, DialogType.ViewMode.Shop);
    }
    
    /// <summary>
    /// Carries flags and lord through CreateDialog's single data parameter. It is also kept for
    /// rebuilding on back.
    /// </summary>
    private sealed class LordBadgeArgs
    {
        public int Flags;
        public LordInfo Lord;
    }
    
    /// <summary>
    /// Copies of the _data fields, set during _InitializeBadges.
    /// </summary>
    private int _badgeFlags;
    private LordInfo _targetInfo;
    private LordBadgeArgs _data;
}
