public sealed partial class TroopSelectDialog {
    private sealed partial class SliderContext {
        /// <summary>
        /// Makes the chosen count of the card's type the slider's value, moving the difference
        /// between the card's stock and the selection.
        /// </summary>
        internal void OnSliderUpdate(long value) {
            ServiceHub.Model.Troop stock = button.GetTroop();
            long chosen = ServiceHub.Model.Troop.GetTroopCountByType(owner.selectedTroops, stock.Type);
            ServiceHub.Model.Troop change = new ServiceHub.Model.Troop() { Type = stock.Type, Level = stock.Level, Amount = System.Math.Abs(value - chosen) };
            if (value > chosen) {
                ServiceHub.Model.Troop.AddTroop(owner.selectedTroops, change);
                stock.Amount -= change.Amount;
            } else if (value < chosen) {
                ServiceHub.Model.Troop.RemoveTroop(owner.selectedTroops, change, true);
                stock.Amount += change.Amount;
            }
            button.SetTroop(stock);
        }

        internal void OnSliderUpdate(Mineria.GUI.UIDialog dialog) {
            owner.slider = null;
        }
    }
}
