/*
 * Builds a light-dismiss dialog with two vertically stacked tab buttons, each of which opens an
 * ItemPickerPopup offering one item by id (49 or 50) inside the area the buttons leave free.
 * SetActiveDialog keeps at most one popup alive by releasing the old one before storing the new,
 * and _DestroyDialog uses it with null to release the last one. The other types map their fields
 * to single-letter column keys through Column attributes, and UnitTrainingMessage binds command id
 * 107 to a route for MoveRequest and MoveResponse.
 */
using System;
using Mineria.Data;
using Mineria.GUI;
using Mineria.Network;
using Mineria.Utils;
using ServiceHub.Model;
using UnityEngine;

public sealed partial class ItemSelectDialog : ButtonDialog
{
    /// <summary>
    /// Area left after the buttons are placed; both popups are shown inside it, so
    /// _InitializeDialog must run before either tab handler.
    /// </summary>
    Rect _contentRect;
    /// <summary>
    /// The single popup currently shown; only SetActiveDialog replaces it.
    /// </summary>
    UIDialog _contentDialog;

    protected UIDialog ActiveDialog()
    {
        return _contentDialog;
    }

    protected void SetActiveDialog(UIDialog dialog)
    {
        // Releasing the previous popup first means switching tabs never leaves two popups open; a
        // null argument just releases the current one.
        PrefabUtils.ReleaseObject(ref _contentDialog);
        _contentDialog = dialog;
    }

    protected void _InitializeDialog(Rect rect)
    {
        _backgroundMode = BackgroundMode.LightDismiss;
        _fullScreenEffect = FullScreenEffect.Disabled;

        ButtonEntry[] buttons = new ButtonEntry[] {
            new ButtonEntry
            {
                TextKey = "IconTabClass",
                Clicked = _showChestContent,
                Setup = obj =>
                {
                    // Setup runs when the button is created, so the greyed sprite reflects the
                    // item 49 count at that moment only; clicks still reach _showChestContent,
                    // which checks again.
                    if (PlayerState.Current.GetItemCount(49) == 0)
                    {
                        obj.GetComponent<UISprite>().spriteName = "BtnAlter-X";
                    }
                }
            }, new ButtonEntry
            {
                TextKey = "IconTabHonor",
                Clicked = _showTrophyContent
            }
        };

        this.SetTitle(Localization.Get("_REWARDCHEST_TITLE"));

        // The four numbers are spacing values passed to PlaceButtons; its returned rect becomes
        // the popup area.
        _contentRect =
            this.PlaceButtons(
                rect,
                ButtonDialog.CreateButtons(DialogObject, buttons),
                16f,
                12f,
                20f,
                6f,
                ButtonLayout.Vertical);
    }

    void _showChestContent()
    {
        // Checked again at click time because the count may have changed since the tab sprite was
        // set.
        if (PlayerState.Current.GetItemCount(49) > 0)
        {
            ItemOffer[] offers = new ItemOffer[]
            {
                new ItemOffer
                {
                    Item = PlayerState.Current.GetItemInfoById(49)
                }
            };
            ItemPickerPopup itemDialog =
                ItemPickerPopup.Show(
                    ItemPickerPopup.Kind.ItemList,
                    offers,
                    LightDismissLayer,
                    _contentRect);
            // The lambda captures this popup so the selection handler receives the popup that
            // produced the pick.
            itemDialog.SetPickedHandler(item => _chestItemSelected(itemDialog, item));
            SetActiveDialog(itemDialog);
        }
        else
        {
            // With no item 49, a brief message is shown and the current popup is left as it is.
            MessageBox2.ShowBriefly(Localization.Get("_REWARDCHEST_EXCEPTION_NOITEM"));
        }
    }

    void _showTrophyContent()
    {
        ItemOffer[] offers = new ItemOffer[]
        {
            new ItemOffer
            {
                Item = PlayerState.Current.GetItemInfoById(50)
            }
        };
        ItemPickerPopup dialog =
            ItemPickerPopup.Show(
                ItemPickerPopup.Kind.ItemList,
                offers,
                LightDismissLayer,
                _contentRect);
        dialog.SetPickedHandler(item => _trophyItemSelected(dialog, item));

        SetActiveDialog(dialog);
    }

    protected override void _DestroyDialog()
    {
        // Releases the open popup before base teardown so it does not outlive the dialog.
        SetActiveDialog(null);
        base._DestroyDialog();
    }

    public static ItemSelectDialog CreateItemSelectDialog(Rect rect)
    {
        // Created under the shared dialog root from the "RewardDialog" prefab.
        return CreateDialog<ItemSelectDialog>(DialogHelper.GetRootObject(), "RewardDialog", rect);
    }
}

public sealed class ResourceAmounts
{
    [Column("A")]
    public int Alpha;
    [Column("B")]
    public int Beta;
    [Column("C")]
    public int Gamma;
    [Column("D")]
    public int Delta;
}

public sealed class TimedMessage
{
    [Column("A")]
    public string text;
    [Column("B")]
    public DateTime timestamp;
}

public sealed class UnitTrainingMessage : CommandBase<MoveRequest, MoveResponse>
{
    /// <summary>
    /// Fixes the command id and the request route; the generic arguments set the request and
    /// response types.
    /// </summary>
    public UnitTrainingMessage()
        : base(107, "/" + "api" + "/" + "gameAssets" + "/" + "itemRewardBoxDialog")
    {
    }
}

public sealed class MapCellResponse : BaseResponse
{
    [Column("A")]
    public ServiceHub.Model.MapCell mapCell;
    [Column("B")]
    public int index;
    [Column("C")]
    public CellState state;
    [Column("D")]
    public MapCell2 owner;
    [Column("E")]
    public ClientVersion reward;
    [Column("F")]
    public Rectangle[] bounds;
    [Column("G")]
    public string label;
    [Column("H")]
    public LocalizedStringPhrase localizedPhrase;
    [Column("I")]
    public LordRecord[] entries;
}

public sealed class MapCellRequest : BaseRequest
{
    [Column("A")]
    public RowLayout cell;
}
