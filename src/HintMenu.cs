using System;
using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A light-dismiss popup beside a place on the screen offering what can be done with an item (its
/// actions), a button each named by the action; a tap closes it and goes to the handlers added.
/// </summary>
public sealed class HintMenu : ButtonDialog
{
    private Callback<ItemAction> chosen;

    public Item Item { get; private set; }

    public static HintMenu StaticShow(Rect rect, Item item, ItemAction[] actions)
    {
        return CreateDialog<HintMenu>(DialogHelper.GetRootObject(), "Dialog/HintMenu", rect, item, actions);
    }

    public void AddActionHandler(Callback<ItemAction> handler)
    {
        chosen += handler;
    }

    private void _InitializeDialog(Rect rect, Item item, ItemAction[] actions)
    {
        _backgroundMode = BackgroundMode.LightDismiss;
        _fullScreenEffect = FullScreenEffect.Disabled;
        Item = item;
        SetTitle(item.Info.Name);
        ButtonEntry[] entries = Array.ConvertAll(actions, action => new ButtonEntry { TextKey = action.ToString(), Clicked = () => _OnAction(action) });
        PlaceButtons(rect, CreateButtons(DialogObject, entries), 16f, 12f, 20f, 6f, ButtonLayout.Default);
    }

    private void _OnAction(ItemAction action)
    {
        CloseDialog();
        if (chosen != null)
            chosen(action);
    }
}
