using System;
using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A card of one troop kind: its name and power from the grid source's table and the amount held, on a
/// background that can be highlighted, grayed, locked or hidden. Taps, repeated while held
/// (PressAndHold), go to the click handlers while the card is interactive.
/// </summary>
public sealed class HeroCard : UIControl
{
    private readonly IGridSource source;
    private Troop troop;
    private EventHandler clicked;
    private bool interactive = true;

    public HeroCard(GameObject parent, IGridSource source) : base("Card/HeroCard", parent)
    {
        this.source = source;
        UIObject.AddComponent<PressAndHold>();
        UIEventListener.Get(UIObject).onClick = sender =>
        {
            if (interactive)
                clicked?.Invoke(this, EventArgs.Empty);
        };
    }

    public void AddClickHandler(EventHandler handler)
    {
        clicked += handler;
    }

    public void RemoveClickHandler(EventHandler handler)
    {
        clicked -= handler;
    }

    /// <summary>Shows the hero's troop; the same card as any troop.</summary>
    public void SetHero(Troop hero)
    {
        SetTroop(hero);
    }

    public void SetInteractive(bool interactive)
    {
        this.interactive = interactive;
    }

    public void SetShowStats(bool show)
    {
        UIObject.GetChild("Stats").SetActive(show);
    }

    public Troop GetTroop()
    {
        return troop;
    }

    /// <summary>Shows the troop, or an empty card for null; the amount follows the troop's.</summary>
    public void SetTroop(Troop troop)
    {
        if (this.troop != null)
            this.troop.PropertyChanged -= OnTroopChanged;
        this.troop = troop;
        if (troop != null)
            troop.PropertyChanged += OnTroopChanged;
        GridCell kind = troop == null ? null : source.GetCell(troop.Type, troop.Level);
        UIObject.GetChild<UILabel>("Name").text = kind == null ? string.Empty : kind.Name;
        UIObject.GetChild<UILabel>("Stats").text = kind == null ? string.Empty : kind.Power.ToString();
        OnTroopChanged(troop, null);
    }

    private void OnTroopChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        UIObject.GetChild<UILabel>("Amount").text = troop == null ? string.Empty : troop.Amount.ToString();
    }

    protected override void _DisposeInternal()
    {
        if (troop != null)
            troop.PropertyChanged -= OnTroopChanged;
        base._DisposeInternal();
    }

    public UIWidget GetWidget()
    {
        return UIObject.GetComponent<UIWidget>();
    }

    public UISprite GetBackground()
    {
        return UIObject.GetChild<UISprite>("Background");
    }

    public void SetHighlighted(bool highlighted)
    {
        UIObject.GetChild("Highlight").SetActive(highlighted);
    }

    public void SetDisabled(bool disabled)
    {
        UIObject.Grayscale(disabled);
    }

    public void SetLocked(bool locked)
    {
        UIObject.GetChild("Lock").SetActive(locked);
    }

    public void SetVisible(bool visible)
    {
        UIObject.SetActive(visible);
    }
}
