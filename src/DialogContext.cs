using System.Collections.Generic;
using Mineria.GUI;

/// <summary>
/// The action menu of one building of a city: a button for each action it offers now. The dialogs
/// opened from it share its light-dismiss layer and close with it.
/// </summary>
public sealed class DialogContext : UIDialog
{
    public SlotInfo City;
    public Building Building;
    readonly List<UIDialog> attached = new List<UIDialog>();
    readonly List<ActionControlBase> actions = new List<ActionControlBase>();

    public static DialogContext Open(SlotInfo city, Building building, bool showActions)
    {
        return CreateDialog<DialogContext>(DialogHelper.GetRootObject(), DialogManager.UIDialogWildMenu, city, building, showActions);
    }

    /// <summary>
    /// The dialog closes on a tap outside it, has no full-screen effect and uses dismiss layer 1.
    /// With showActions false it shows no action buttons.
    /// </summary>
    void _InitializeDialog(SlotInfo city, Building building, bool showActions)
    {
        _backgroundMode = BackgroundMode.LightDismiss;
        _fullScreenEffect = FullScreenEffect.Disabled;
        _lightDismissLayer = 1;
        City = city;
        Building = building;
        if (showActions)
        {
            // Every control gets this dialog's object and this context. All of them are disposed
            // together in _DestroyDialog.
            actions.Add(new ConfirmationDialog(DialogObject, this));
            actions.Add(new BuildingActionControl(DialogObject, this));
            actions.Add(new CityStatusWidget(DialogObject, this));
            actions.Add(new RepairDefenseTask(DialogObject, this));
            actions.Add(new TroopTotalsDialog(DialogObject, this));
            actions.Add(new ResearchCostButton(DialogObject, this));
        }
    }

    /// <summary>
    /// An attached dialog is drawn at a depth adjusted to this one and is closed along with it.
    /// </summary>
    public void Attach(UIDialog dialog)
    {
        attached.Add(dialog);
        AdjustPanelDepth(dialog.DialogObject);
        // A dialog closed on its own leaves the list, so it is never closed twice.
        dialog.OnDialogClosed += closed => attached.Remove(closed);
    }

    /// <summary>
    /// Actions are disposed first, then the attached dialogs are closed.
    /// </summary>
    protected override void _DestroyDialog()
    {
        foreach (ActionControlBase action in actions)
            action.Dispose();
        // The copy is needed because each close removes the dialog from attached, which would
        // break a foreach over the list itself.
        foreach (UIDialog dialog in attached.ToArray())
            dialog.CloseDialog();
    }
}
