/*
 * Shows a two-button menu for a map cell. One button centres the main scene on the cell, and the
 * other starts relocating the city. Open creates the dialog from its prefab. _InitializeDialog
 * stores the cell and lays out the buttons, so GoToCity depends on it having run first.
 * RelocateCity checks a player permission, then either asks for confirmation with a cost read from
 * config or shows an error message, and it closes this menu in both cases.
 */
using System;
using UnityEngine;


public sealed partial class CityRelocateDialog : ButtonDialog
{
    private MapCellPlaceholder mapCell;
    public CityRelocateDialog()
        : base()
    {
    }

    private void GoToCity()
    {
        // The cell is read from the placeholder at click time, so it reflects whatever mapCell
        // holds when the button is pressed.
        ServiceHub.Model.MapCell MapCellPlaceHolder = mapCell.MapCellPlaceHolder;
		ServiceHub.Scene.MainScene.CenterOn(MapCellPlaceHolder.Continent, MapCellPlaceHolder.Center);
    }
    private void RelocateCity()
    {
        // Relocation needs IsAllowed(8192) to pass; otherwise an error message is shown instead.
        if (PlayerState.Current.IsAllowed(8192))
        {
            // The context object carries this dialog and the cost into the confirm callback,
            // because that callback is a method bound on the context rather than on the dialog.
            CityRelocateDialog.CityRelocateContext context = new CityRelocateDialog.CityRelocateContext();
            context.owner = this;
            context.cost = ConfigData.Current.RankingBaseScore;
            ConfirmDialog.Show(Localization.Get("-1007"), Localization.Get("-1005"), "-1006", context.cost).OnConfirm(new System.Action(context.OnConfirm));
        }
        else
        {
            MessageBox2.ShowUntilTapped(Localization.Get("-1004"));
        }
        // This runs on both branches, so the menu closes whether the confirmation opened or the
        // error was shown.
        this.CloseDialog();
    }
    protected void _InitializeDialog( UnityEngine.Rect a, MapCellPlaceholder b)
    {
        this._backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
        this._fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.Disabled;

        this.mapCell = b;
        this.SetTitle(Localization.Get("-1003"));
        System.Collections.Generic.List<ButtonDialog.ButtonEntry> list = new System.Collections.Generic.List<ButtonDialog.ButtonEntry>();
        // The list order is the order the buttons are created in: go-to first, relocate second.
        list.AddRange(new ButtonDialog.ButtonEntry[]{new ButtonDialog.ButtonEntry
        {
            TextKey="-1002",
            Clicked=this.GoToCity
        },new ButtonDialog.ButtonEntry
        {
            TextKey="-1000",
            Clicked=this.RelocateCity
        }});
        this.PlaceButtons(a, ButtonDialog.CreateButtons(this.DialogObject, list.ToArray()), 16f, 12f, 20f, 6f, ButtonDialog.ButtonLayout.lpo);
    }
 
    new public static CityRelocateDialog Open(UnityEngine.Rect a, MapCellPlaceholder b)
    {
        return Mineria.GUI.UIDialog.CreateDialog<CityRelocateDialog>(DialogHelper.GetRootObject(), "UIDialogCityShareConfirm", a, b);
    }

    private sealed partial class CityRelocateContext
    {
        internal long cost;
        internal CityRelocateDialog owner;
        public CityRelocateContext()
        {
        }

        private sealed class CityRelocateCallbackContext
        {
            internal Account target;
            internal CityRelocateDialog.CityRelocateContext context;
            public CityRelocateCallbackContext()
            {
            }
        }
    }
}
