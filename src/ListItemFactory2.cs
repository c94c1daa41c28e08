/*
 * Creates an AchieveListItem for each GameObject a virtualized list hands it, giving every item
 * the same two flags and press callback fixed at construction.
 */
using Mineria.GUI;

public sealed class ListItemFactory2 : IVirtualizedItemFactory
{
    bool isOn;
    bool isPluralOf;
    Callback<AchieveListItem> pressCallback;

    public ListItemFactory2(bool isOn, bool isPluralOf, Callback<AchieveListItem> pressCallback)
    {
        this.isOn = isOn;
        this.isPluralOf = isPluralOf;
        this.pressCallback = pressCallback;
    }

    #region IVirtualizedItemFactory 멤버

    public Mineria.GUI.IVirtualizedListItem Create(UnityEngine.GameObject go)
    {
        return new AchieveListItem(go, isOn, isPluralOf, pressCallback);
    }

    #endregion
}
