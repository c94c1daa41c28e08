using System;
using ServiceHub.Model;
using ServiceHub.GUI.Control;
using Mineria.GUI;
using UnityEngine;

public sealed class BuildingActionControl : ActionControlBase
{
    #region constructors

    public BuildingActionControl(GameObject button, DialogContext context)
        : base("rename", button, context)
    {
    }

    #endregion

    #region protected methods

    /// <summary>
    /// Only Complete or Upgrading structures offer the action, and only while the controller is in
    /// Normal mode.
    /// </summary>
    protected override bool IsAvailable()
    {
        return base.GetStructure() != null && (base.GetStructure().State == Structure.StructureState.Complete || base.GetStructure().State == Structure.StructureState.Upgrading) && base.GetController().Mode == SlotInfo.None2.Normal;
    }

    protected override void Perform()
    {
        // Other states show no dialog.
        switch (base.GetStructure().State)
        {
            case Structure.StructureState.Complete:
                {
                    String message = base.GetStructure().IsDestroying ?
                        "destroy-obj-message" :
                        "upgrade-obj-message";

                    String levelMessage = base.GetStructure().IsDestroying ?
                        "destroy-obj-level-message" :
                        "upgrade-obj-message-level";

                    // A level-0 structure that is not destroyed gets the build text. This
                    // overrides the level text even when IsDestroying is set, but the title stays
                    // as chosen above.
                    if (base.GetStructure().Level == 0 && !base.GetStructure().IsDestroyed)
                    {
                        levelMessage = "build-obj-message-level";
                    }

                    // A demolition shows the current Level. An upgrade or build shows NextLevel.
                    ConfirmDialog2.Show(Localization.Get(message), String.Format(Localization.Get(levelMessage), base.GetStructure().Info.Name, base.GetStructure().IsDestroying ? base.GetStructure().Level : base.GetStructure().NextLevel)).SetCallback(new ConfirmDialog2.ButtonCallback(this.OnUpgradeConfirmed));
                    break;
                }
            case Structure.StructureState.Upgrading:
                {
                    ConfirmDialog2.Show(
                        Localization.Get("cancel-upgrade-title"),
                        Localization.Get("cancel-upgrade-message")).SetCallback(new ConfirmDialog2.ButtonCallback(this.OnCancelConfirmed));
                    break;
                }
        }
    }
    #endregion
    #region private methods

    private void OnUpgradeConfirmed(int a)
    {
        // Only button index 0 counts as confirming. Any other index does nothing.
        if (a == 0)
        {
            base.GetController().StartUpgrade(base.GetStructure());
        }
    }

    private void OnCancelConfirmed(int a)
    {
        if (a == 0)
        {
            base.GetController().CancelUpgrade(base.GetStructure());
        }
    }

    #endregion
}
