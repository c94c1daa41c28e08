using System.Collections.Generic;
using Mineria.Data;
using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// The picker under the training dialog: a button a troop kind the building trains. A tap, repeated
/// while held, adds one of that kind to the selection as long as the building's capacity holds it;
/// DisableDialog stops a kind while its slot is being emptied.
/// </summary>
public class TroopSelector : UIDialog
{
    protected SlotInfo city;
    protected Building building;
    protected ObservableList<Troop> selected;
    private readonly HashSet<int> disabled = new HashSet<int>();

    public static TroopSelector Show(SlotInfo city, Building building, ObservableList<Troop> selected, int layer)
    {
        return CreateDialog<TroopSelector>(DialogHelper.GetRootObject(), "Dialog/TroopSelector", city, building, selected, layer);
    }

    private void _InitializeDialog(SlotInfo city, Building building, ObservableList<Troop> selected, int layer)
    {
        _Initialize(city, building, selected, layer);
        for (int type = 0; type < ChestList.Current.Troops.Length; type++)
        {
            BuildingDefinition troop = city.GetTroop(type, 0);
            if (troop != null && troop.Cost.unlockType == building.BuildingTypeId && troop.Cost.unlockLevel <= building.Level)
                AddKind(type);
        }
    }

    protected void _Initialize(SlotInfo city, Building building, ObservableList<Troop> selected, int layer)
    {
        _backgroundMode = BackgroundMode.LightDismiss;
        _fullScreenEffect = FullScreenEffect.Disabled;
        _lightDismissLayer = layer;
        this.city = city;
        this.building = building;
        this.selected = selected;
    }

    protected void AddKind(int type)
    {
        GameObject button = DialogObject.GetChild("Troop" + type);
        button.GetChild<UILabel>("Name").text = city.GetTroop(type, 0).Name;
        button.AddComponent<PressAndHold>();
        UIEventListener.Get(button).onClick = sender =>
        {
            if (!disabled.Contains(type) && Troop.CalculateUnitSpace(selected, city) + city.GetTroop(type, 0).UnitSpace <= building.Info.Capacity)
                Take(new Troop { Type = type, Amount = 1 });
        };
    }

    protected virtual void Take(Troop troop)
    {
        Troop.AddTroop(selected, troop);
    }

    public void DisableDialog(int type)
    {
        disabled.Add(type);
        DialogObject.GetChild("Troop" + type).Grayscale(true);
    }
}
