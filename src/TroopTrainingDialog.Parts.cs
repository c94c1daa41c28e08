using UnityEngine;

public sealed partial class TroopTrainingDialog
{
    /// <summary>Once the gem purchase brought the lacking resources, the recruitment starts again.</summary>
    void _missingResourcesBought(Cost cost, GameObject obj)
    {
        cost.BuyShortfall(_gameCore);
        _beginTroopRecruitment(obj);
    }

    /// <summary>Each picked speed-up item takes its time off the training; the list then closes.</summary>
    void _speedUpItemSelected(ItemPickerPopup dialog, GameObject obj, ServiceHub.Model.Item item)
    {
        _building.ReduceTroopTrainingTime(PlayerState.Current, item.Type, 1, ServerClock.GetTime());
        dialog.CloseDialog();
    }
}
