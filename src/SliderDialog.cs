using Mineria.Data;
using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A light-dismiss slider over a card, for how many troops of one type are chosen (0 to the most
/// allowed), starting at the count already chosen; each change goes to the value handlers.
/// </summary>
public sealed class SliderDialog : UIDialog
{
    public enum SliderPosition { SLIDER_TOP, SLIDER_BOTTOM }

    public delegate void ValueChangedHandler(long value);

    private int troopType;
    private long maxAmount;
    private ValueChangedHandler changed;

    public static SliderDialog Create(Rect card, SliderPosition position, int troopType, long maxAmount, ObservableList<Troop> selected)
    {
        return CreateDialog<SliderDialog>(DialogHelper.GetRootObject(), "Dialog/TroopSlider", card, position, troopType, maxAmount, selected);
    }

    private void _InitializeDialog(Rect card, SliderPosition position, int troopType, long maxAmount, ObservableList<Troop> selected)
    {
        _backgroundMode = BackgroundMode.LightDismiss;
        _fullScreenEffect = FullScreenEffect.Disabled;
        this.troopType = troopType;
        this.maxAmount = maxAmount;
        // The dialog is centered horizontally on the card, on its top or bottom edge.
        DialogObject.transform.localPosition = new Vector3(card.center.x, position == SliderPosition.SLIDER_TOP ? card.yMax : card.yMin, 0f);
        UISlider slider = DialogObject.GetChild<UISlider>("Slider");
        // The starting fraction is the chosen count over the maximum, so 30 of 120 gives 0.25. A
        // maximum of 0 gives 0 instead of dividing by zero.
        slider.value = maxAmount > 0 ? (float)Troop.GetTroopCountByType(selected, troopType) / maxAmount : 0f;
        EventDelegate.Add(slider.onChange, () => OnValueChanged(slider.value));
        // This call sets the label to the starting count. It happens during creation, so handlers
        // added afterwards do not receive this first value.
        OnValueChanged(slider.value);
    }

    private void OnValueChanged(float fraction)
    {
        // Math.Round rounds half to even: 0.5 of 5 gives 2. With a maximum of 0, the value is
        // always 0.
        long value = (long)System.Math.Round(fraction * maxAmount);
        DialogObject.GetChild<UILabel>("Slider", "Value").text = value.ToString();
        changed?.Invoke(value);
    }

    public void AddValueChangedHandler(ValueChangedHandler handler)
    {
        changed += handler;
    }

    public int GetTroopType()
    {
        return troopType;
    }
}
