/*
 * Offers a building action in the player's own city. When the building is complete, it asks the
 * player to confirm an upgrade, a first build or a destroy. While the building is upgrading, it
 * asks whether to cancel the upgrade. The confirm dialog passes a button index to the matching
 * callback, and only index 0 makes the city call.
 */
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

    protected override bool IsAvailable()
    {
        // Available only when there is a building, it is complete or upgrading, and the city's ijo
        // mode is Own, so Execute only meets those two states.
        return base.GetBuilding() != null && (base.GetBuilding().State == Structure.StructureState.Complete || base.GetBuilding().State == Structure.StructureState.Upgrading) && base.GetCity().ijo == SlotInfo.CityMode.Own;
    }

    protected override void Execute()
    {
        switch (base.GetBuilding().State)
        {
            case Structure.StructureState.Complete:
                {
                    String message = base.GetBuilding().IsDestroying ?
                        "destroy-obj-message" :
                        "upgrade-obj-message";

                    String levelMessage = base.GetBuilding().IsDestroying ?
                        "destroy-obj-level-message" :
                        "upgrade-obj-message-level";

                    // A level 0 building that is not destroyed gets the build text instead. This
                    // replaces the destroy level text too when IsDestroying is set.
                    if (base.GetBuilding().Level == 0 && !base.GetBuilding().IsDestroyed)
                    {
                        levelMessage = "build-obj-message-level";
                    }

                    // The level shown is the current Level when destroying, and NextLevel
                    // otherwise; e.g. a level 3 building shows 3 while being destroyed and its
                    // next level when upgrading.
                    ConfirmDialog2.Open(Localization.Get(message), String.Format(Localization.Get(levelMessage), base.GetBuilding().Info.Name, base.GetBuilding().IsDestroying ? base.GetBuilding().Level : base.GetBuilding().NextLevel)).SetCallback(new ConfirmDialog2.ButtonCallback(this.OnUpgradeConfirmed));
                    break;
                }
            case Structure.StructureState.Upgrading:
                {
                    ConfirmDialog2.Open(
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
        // Only button index 0 confirms; any other index leaves the building as it is.
        if (a == 0)
        {
            base.GetCity().UpgradeBuilding(PlayerState.Current, base.GetBuilding());
        }
    }

    private void OnCancelConfirmed(int a)
    {
        if (a == 0)
        {
            base.GetCity().CancelUpgrade(base.GetBuilding());
        }
    }

    #endregion
}
