using Mineria.Network;
using ServiceHub.Model;
using UnityEngine;

public sealed partial class TroopSendDialog
{
    /// <summary>
    /// What a march's reply does: the route guides from where the army set out to the target; on success the
    /// army goes on the map and into the player's report, the cost is paid and the troops leave the city.
    /// </summary>
    private static void OnMarchReply(BattleResponsePayload response, Vector2 from, MapCell cell, int cost, SlotInfo garrison, Troop[] troops)
    {
        // This runs before the error check, so the guides are drawn even when the march is
        // rejected.
        AddRouteGuides(from, cell.CenterMapLocation);
        if (response.Error == null)
        {
            MapViewManager.Instance.RefreshArmyContinent(response.Army);
            PlayerState.Current.Report.PutArmy(response.Army);
            // Gold is deducted on the client only when the reply carries no error. Scout, recall
            // and raid replies pass 0.
            PlayerState.Current.MainCity.Gold -= cost;
            // Garrison is tested first so that troops may be null together with it. States that
            // pass null for both remove no troops.
            for (int i = 0; garrison != null && i < troops.Length; i++)
            {
                Troop.RemoveTroop(garrison.TroopList, troops[i], true);
            }
        }
    }

    private sealed partial class ArmyMarchState
    {
        internal void OnReply(BattleResponsePayload response, PropertyChange change)
        {
            // This march sets out from its own start position and pays its cost, but it takes no
            // troops from a slot.
            OnMarchReply(response, startPosition, cell, cost, null, null);
        }
    }

    private sealed partial class GarrisonDispatchState
    {
        internal void OnReply(BattleResponsePayload response, PropertyChange change)
        {
            // This is cleared before the reply is applied, whether or not the reply carries an
            // error.
            Army.ClearNextArmySendingTime();
            OnMarchReply(response, PlayerState.Current.MainCity.MapLocation, cell, cost, garrison, troops);
        }
    }

    private sealed partial class ArmyScoutState
    {
        internal void OnReply(BattleResponsePayload response, PropertyChange change)
        {
            // Scouting sets out from its start position, with no cost and no troops taken.
            OnMarchReply(response, startPosition, dialog.targetCell, 0, null, null);
        }
    }

    private sealed partial class ArmyRecallState
    {
        internal void OnReply(BattleResponsePayload response, PropertyChange change)
        {
            OnMarchReply(response, startPosition, dialog.targetCell, 0, null, null);
        }
    }

    private sealed partial class GatherMarchState
    {
        internal void OnReply(BattleResponsePayload response, PropertyChange change)
        {
            Army.ClearNextArmySendingTime();
            // The source slot is the garrison the sent troops are removed from when the reply
            // succeeds.
            OnMarchReply(response, PlayerState.Current.MainCity.MapLocation, dialog.targetCell, dialog.goldCost, dialog.sourceSlot, troops);
        }
    }

    private sealed partial class AttackMarchState
    {
        internal void OnReply(BattleResponsePayload response, PropertyChange change)
        {
            Army.ClearNextArmySendingTime();
            OnMarchReply(response, PlayerState.Current.MainCity.MapLocation, dialog.targetCell, dialog.goldCost, dialog.sourceSlot, troops);
        }
    }

    private sealed partial class RaidMarchState
    {
        internal void OnReply(BattleResponsePayload response, PropertyChange change)
        {
            OnMarchReply(response, startPosition, dialog.targetCell, 0, null, null);
        }
    }
}
