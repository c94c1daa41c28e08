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
    protected override bool __n7140236648578439ca8302fe()
    {
        return base.oxn() != null && (base.oxn().State == Structure.StructureState.Complete || base.oxn().State == Structure.StructureState.Upgrading) && base.gzy().ijo == SlotInfo.CityMode.Own;
    }

    protected override void __n089e137d8473cf24c73e4bb5()
    {
        // Other states show no dialog.
        switch (base.oxn().State)
        {
            case Structure.StructureState.Complete:
                {
                    String message = base.oxn().IsDestroying ?
                        "destroy-obj-message" :
                        "upgrade-obj-message";

                    String levelMessage = base.oxn().IsDestroying ?
                        "destroy-obj-level-message" :
                        "upgrade-obj-message-level";

                    // A level-0 structure that is not destroyed gets the build text. This
                    // overrides the level text even when IsDestroying is set, but the title stays
                    // as chosen above.
                    if (base.oxn().Level == 0 && !base.oxn().IsDestroyed)
                    {
                        levelMessage = "build-obj-message-level";
                    }

                    // A demolition shows the current Level. An upgrade or build shows NextLevel.
                    ConfirmDialog2.dfl(Localization.Get(message), String.Format(Localization.Get(levelMessage), base.oxn().Info.Name, base.oxn().IsDestroying ? base.oxn().Level : base.oxn().NextLevel)).dfl(new ConfirmDialog2.ButtonCallback(this.OnUpgradeConfirmed));
                    break;
                }
            case Structure.StructureState.Upgrading:
                {
                    ConfirmDialog2.dfl(
                        Localization.Get("cancel-upgrade-title"),
                        Localization.Get("cancel-upgrade-message")).dfl(new ConfirmDialog2.ButtonCallback(this.OnCancelConfirmed));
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
            base.gzy().UpgradeBuilding(PlayerState.Current, base.oxn());
        }
    }

    private void OnCancelConfirmed(int a)
    {
        if (a == 0)
        {
            base.gzy().CancelUpgrade(base.oxn());
        }
    }

    #endregion
}
