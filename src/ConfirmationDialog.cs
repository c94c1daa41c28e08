/*
 * When executed, attaches the building info dialog for the current city and building on the menu's
 * light-dismiss layer.
 */
using UnityEngine;

public sealed class ConfirmationDialog : ActionControlBase
{
    public ConfirmationDialog(GameObject a, DialogContext b) : base(MessageFactory.LookupString(1648888498), a, b)
    {
    }

    protected override void Execute()
    {
        Menu.Attach(BuildingDialog.CreateInfoDialog(this.GetCity(), this.GetBuilding(), Menu.LightDismissLayer));
    }
}
