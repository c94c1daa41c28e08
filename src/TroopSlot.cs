using System;
using Mineria.Data;
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// One of the training dialog's troop slots: the troop chosen there (its kind and amount), gray while
/// locked. A tap, repeated while held (PressAndHold), goes to the TroopSelected handlers; with
/// AllowRemoveAll its RemoveAll button repeats them until the slot is empty or stops emptying.
/// </summary>
public sealed class TroopSlot : DisposableObject
{
    private readonly SlotInfo city;
    private EventHandler troopSelected;
    private ServiceHub.Model.Troop troop;
    private bool locked;

    public TroopSlot(GameObject slot, SlotInfo city)
    {
        ChildGO = slot;
        this.city = city;
        slot.AddComponent<PressAndHold>();
        // A locked slot ignores taps.
        UIEventListener.Get(slot).onClick = sender =>
        {
            if (!locked && troopSelected != null)
                troopSelected?.Invoke(this, EventArgs.Empty);
        };
        UIEventListener.Get(slot.GetChild("RemoveAll")).onClick = sender => RemoveAll();
        // Assigning null runs OnTroopChanged, so a new slot starts with empty labels and a hidden
        // RemoveAll.
        SelectedTroopInfo = null;
    }

    /// <summary>
    /// Needs a selected troop, because Amount is read before the first call. The button is active
    /// only when one is set. Calls repeat while the amount keeps dropping and stays above zero. An
    /// amount of 5 that drops by 1 per call gives five calls. A handler that clears the troop or
    /// leaves the amount unchanged stops the loop.
    /// </summary>
    private void RemoveAll()
    {
        long left;
        do
        {
            left = troop.Amount;
            troopSelected?.Invoke(this, EventArgs.Empty);
        }
        while (troop != null && troop.Amount > 0 && troop.Amount < left);
    }

    public GameObject ChildGO { get; private set; }

    /// <summary>
    /// This is read only in OnTroopChanged, so a change shows after the next troop change or
    /// assignment.
    /// </summary>
    public bool AllowRemoveAll;

    public void AddTroopSelectedEvent(EventHandler handler)
    {
        troopSelected += handler;
    }

    public void RemoveTroopSelectedEvent(EventHandler handler)
    {
        troopSelected -= handler;
    }

    public bool IsLocked
    {
        get { return locked; }
        set
        {
            locked = value;
            ChildGO.Grayscale(value);
        }
    }

    public ServiceHub.Model.Troop SelectedTroopInfo
    {
        get { return troop; }
        set
        {
            // Unsubscribing stops the old troop from updating this slot's labels.
            if (troop != null)
                troop.PropertyChanged -= OnTroopChanged;
            troop = value;
            if (troop != null)
                troop.PropertyChanged += OnTroopChanged;
            // Labels refresh at once, even when the same troop is assigned again.
            OnTroopChanged(null, null);
        }
    }

    private void OnTroopChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        ChildGO.GetChild("RemoveAll").SetActive(AllowRemoveAll && troop != null);
        ChildGO.GetChild<UILabel>("Name").text = troop == null ? string.Empty : city.GetTroop(troop.Type, 0).Name;
        ChildGO.GetChild<UILabel>("Amount").text = troop == null ? string.Empty : troop.Amount.ToString();
    }

    protected override void _DisposeInternal()
    {
        // Drops the subscription to the selected troop's PropertyChanged.
        SelectedTroopInfo = null;
    }
}
