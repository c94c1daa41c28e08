using UnityEngine;

public sealed partial class BattleResultDialog
{
    private sealed partial class CellSelection
    {
        /// <summary>A tap on the cell's coordinates closes the dialogs and shows the cell on the map.</summary>
        internal void OnCellClick(GameObject sender)
        {
            Mineria.GUI.UIDialog.CloseAll();
            ServiceHub.Scene.MainScene.FocusToMapPoint(Cell.Continent, Cell.MapLocation);
        }

        internal void OnOtherCellClick(GameObject sender)
        {
            Mineria.GUI.UIDialog.CloseAll();
            ServiceHub.Scene.MainScene.FocusToMapPoint(OtherCell.Continent, OtherCell.MapLocation);
        }

        /// <summary>A tap on the owner's portrait shows the lord.</summary>
        internal void OnLordClick(GameObject sender)
        {
            LordInfoViewer.ShowProfile(Cell.Lord);
        }
    }
}
