using UnityEngine;

public sealed class ConfirmationDialog : ActionControlBase
{
    public ConfirmationDialog(GameObject a, DialogContext b) : base(MessageFactory.LookupString(1648888498), a, b)
    {
    }

    /// <summary>
    /// Opens an info dialog for this control's target on the light-dismiss layer.
    /// </summary>
    protected override void __n089e137d8473cf24c73e4bb5()
    {
        DialogManager.cng(BuildingDialog.CreateInfoDialog(this.gzy(), this.oxn(), DialogManager.LightDismissLayer));
    }
}
