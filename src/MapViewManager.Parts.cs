public sealed partial class MapViewManager
{
    private sealed partial class MainCityLogAction
    {
        internal void Execute()
        {
            MapViewManager.UpdateMainCityInfo(Cell);
        }
    }

    private sealed partial class ArmySelectionUpdate
    {
        /// <summary>Clears the selection while the selected cell still holds the army.</summary>
        internal void Execute()
        {
            if (Owner.SelectedMapCell != null && Owner.SelectedMapCell.Army != null && Owner.SelectedMapCell.Army.ArmyID == TargetArmy.ArmyID)
                Owner.SelectedMapCell = null;
        }
    }

    private sealed partial class LocationSelectionUpdate
    {
        /// <summary>Selects again what now stands at the location.</summary>
        internal void Execute()
        {
            Owner.SelectCellAt(Location);
        }
    }
}
