using Mineria.Data;
using ServiceHub.Model;

/// <summary>
/// The troop picker of building type 17: a button a kind of the city's available troops; a tap moves one
/// from the available troops to the selection.
/// </summary>
public sealed class ArmyDeployment : TroopSelector
{
    private ObservableList<Troop> available;

    public static ArmyDeployment Show(SlotInfo city, Building building, ObservableList<Troop> selected, ObservableList<Troop> available, int layer)
    {
        return CreateDialog<ArmyDeployment>(DialogHelper.GetRootObject(), "Dialog/TroopSelector", city, building, selected, available, layer);
    }

    private void _InitializeDialog(SlotInfo city, Building building, ObservableList<Troop> selected, ObservableList<Troop> available, int layer)
    {
        _Initialize(city, building, selected, layer);
        this.available = available;
        foreach (Troop troop in available)
            AddKind(troop.Type);
    }

    protected override void Take(Troop troop)
    {
        if (Troop.GetTroopCountByType(available, troop.Type) < troop.Amount)
            return;
        Troop.RemoveTroop(available, troop, false);
        base.Take(troop);
    }
}
