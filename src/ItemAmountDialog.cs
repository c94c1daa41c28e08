/*
 * Shows a button menu anchored to a rect for an item offer, and reports a chosen amount to
 * registered listeners as a new Item. _InitializeDialog builds the entries, lays them out and
 * queues the context's Execute. SelectAmount raises the selection event and closes the dialog. Two
 * nested context objects carry the dialog, the panel rect and the computed amount to the button
 * callbacks.
 */
using System;
using System.Collections.Generic;
using Mineria.Data;
using Mineria.GUI;
using Mineria.Utils;
using ServiceHub.Model;
using UnityEngine;

public sealed partial class ItemAmountDialog : ButtonDialog
{
    private bool _isSelectable;
    private Item _item;
    private ItemInfoDialog _infoDialog;
    private DisposableEvent _selectionEvent = new DisposableEvent();

    public void AddSelectionListener(Callback<Item> listener)
    {
        _selectionEvent.Register(listener);
    }

    public void RemoveSelectionListener(Callback<Item> listener)
    {
        _selectionEvent.Unregister(listener);
    }

    protected void _InitializeDialog(Rect anchor, ItemOffer offer)
    {
        ButtonEntry entry;
        DialogContext context = new DialogContext();
        context.owner = this;
        _backgroundMode = UIDialog.BackgroundMode.LightDismiss;
        _fullScreenEffect = UIDialog.FullScreenEffect.Disabled;
        _animation = UIDialog.AnimationType.Expand;
        _item = offer.Item;
        _isSelectable = true;
        List<ButtonEntry> entries = new List<ButtonEntry>();
        entry = new ButtonEntry();
        // A held amount of zero selects a different primary label; both labels use the same
        // callbacks.
        if (_item.Amount == 0)
        {
            entry.TextKey = MessageFactory.LookupString(1648921082);
        }
        else
        {
            entry.TextKey = MessageFactory.LookupString(1648920991);
        }
        entry.Clicked = new Action(context.OnPrimaryOption);
        entry.Setup = new Callback<GameObject>(context.OnPrimaryOption);
        entries.Add(entry);
        if (offer.ExpireTime.HasValue)
        {
            ItemAttribute attribute = offer.Item.Info.FindAttribute(17);
            if (attribute != null)
            {
                AmountOptionContext option = new AmountOptionContext();
                option.context = context;
                // Counts the whole attribute-17 intervals left before the offer expires, capped by
                // the held amount. 3600 s left at 600 per interval gives 6, which becomes 4 if
                // only 4 are held.
                option.amount = Math.Min(offer.Item.Amount, (int)((offer.ExpireTime.Value - ServerClock.GetTime()).TotalSeconds / attribute.Value));
                // Only an amount above 1 adds a second button. An offer already past expiry gives
                // zero or less and adds nothing.
                if (option.amount > 1)
                {
                    entry = new ButtonEntry();
                    entry.TextKey = MessageFactory.LookupString(1648920991);
                    entry.Clicked = new Action(option.OnAmountOption);
                    entry.Setup = new Callback<GameObject>(option.OnAmountOption);
                    entries.Add(entry);
                }
            }
        }
        UIWidget[] buttons = ButtonDialog.CreateButtons(DialogObject, entries.ToArray());
        SetTitle(Localization.Get(MessageFactory.LookupString(1648921020)));
        context.optionsPanel = PlaceButtons(anchor, buttons, 16f, 12f, 20f, 6f, ButtonDialog.ButtonLayout.Default);
        UpdateManager.BeginInvoke(new Action(context.Execute));
    }

    private void SelectAmount(int amount)
    {
        // Ignored while not selectable. Listeners receive a new Item with the held item's Type and
        // the chosen amount, not the held item itself.
        if (_isSelectable)
        {
            _selectionEvent.Invoke(new Item { Type = _item.Type, Amount = amount });
            CloseDialog();
        }
    }

    protected override void _DestroyDialog()
    {
        // An open info dialog is closed and released before the base teardown runs.
        if (_infoDialog != null)
        {
            _infoDialog.CloseDialog();
            _infoDialog = null;
        }
        base._DestroyDialog();
    }

    public static ItemAmountDialog Show(Rect anchor, ItemOffer offer)
    {
        return UIDialog.CreateDialog<ItemAmountDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648885934), anchor, offer);
    }

    private sealed partial class AmountOptionContext
    {
        internal int amount;
        internal DialogContext context;
    }

    private sealed partial class DialogContext
    {
        internal Rect optionsPanel;
        internal ItemAmountDialog owner;
    }
}
