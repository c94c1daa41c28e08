/*
 * Shows a horizontal shop menu with two buttons, for equipment (item type 2) and for treasure
 * (item type 6). Each button shows a badge with the unseen count for its type and opens
 * ItemListDialog2 in shop mode for that type. Open creates the dialog from the bag prefab and
 * hosts it. The back action rebuilds a new instance for the same LordInfo.
 */
using UnityEngine;
using ServiceHub.Model;
using Mineria.GUI;

public sealed class ShopDialog2 : ScrollableGridDialog
{
    LordInfo _lord;

    public override IHostedDialogBackAction BackAction
    {
        get
        {
            // Going back rebuilds the dialog through _GoBackToPreviousDialog, so no old instance
            // is kept.
            return new SimpleGoBackAction(_GoBackToPreviousDialog, GetType());
        }
    }

    protected override void _InitializeBadges(GameObject parent, object model)
    {
        // The model becomes null if it is not a LordInfo, and that null is then passed on to both
        // item lists and to the rebuilt dialog.
        _lord = model as LordInfo;

        SetTitle(Localization.Get(Desc_ID.Dialog_販售出售物品提示視窗));

        // These layout flags are set before the buttons are added to Controls.
        Layout = LayoutMode.Horizontal;
        FixedCellSpacing = true;
        IsCompact = true;
        ShowResourceHeader = false;
        {
            ShopButton view = new ShopButton(parent);
            view.fbf(Localization.Get(Desc_ID.Text_Equip));
            view.fbg(MineriaExtensions_IconTexture.Pattern_Texture_用具圖示170x);
            // The badge count uses the same type id, 2, that OnButtonEquipClick passes to the item
            // list.
            view.Badge.SetCount(GameContext.Current.CountUnseenOfType(2));
            MineriaExtensions.GetEventListener(view.UIObject).onClick = OnButtonEquipClick;

            Controls.Add(view);

            view = new ShopButton(parent);
            view.fbf(Localization.Get(Desc_ID.Quest_Treasuere));
            view.fbg(MineriaExtensions_IconTexture.Pattern_Texture_物件圖示170x);
            // The type id here, 6, matches the one in OnButtonTreasuereClick.
            view.Badge.SetCount(GameContext.Current.CountUnseenOfType(6));
            MineriaExtensions.GetEventListener(view.UIObject).onClick = OnButtonTreasuereClick;

            Controls.Add(view);
        }
    }

    #region Class methods

    public static ShopDialog2 Open(IHostingDialog host, LordInfo source)
    {
        var dialog = CreateDialog<ShopDialog2>(host, MineriaExtensions_UIPanel.Pattern_Prefab_Bag, source);
        // The dialog is created first and then handed to the host to display.
        host.HostDialog(dialog);
        return dialog;
    }

    #endregion

    #region Private methods

    IHostedDialog _GoBackToPreviousDialog(IHostingDialog host, IHostedDialog self)
    {
        // Uses the same prefab and the stored _lord as Open, so the rebuilt dialog shows the same
        // content.
        return CreateDialog<ShopDialog2>(host, MineriaExtensions_UIPanel.Pattern_Prefab_Bag, _lord);
    }

    void OnButtonEquipClick(GameObject sender)
    {
        ItemListDialog2.Open(_host, 2, -1, _lord, DialogType.ViewMode.Shop);
    }

    void OnButtonTreasuereClick(GameObject sender)
    {
        ItemListDialog2.Open(_host, 6, -1, _lord, DialogType.ViewMode.Shop);
    }

    #endregion
}
