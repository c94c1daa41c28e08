/*
 * Side panel that lists the player's armies one row each and follows the report's army collection
 * through its CollectionChanged event. Refresh matches the row count to the army count, binds rows
 * by index and stacks them 240 units apart. It also restores the selection marker on the army with
 * the remembered ArmyID. Select stores the army and tweens the marker onto its row. The
 * subscription made in _InitializeDialog is removed in _DestroyDialog, which also disposes every
 * row.
 */
using System;
using System.Collections.Generic;
using Mineria.Data;
using Mineria.GUI;
using Mineria.Utils;
using ServiceHub.Model;
using UnityEngine;

public sealed partial class MarchQueueDialog : UIDialog
{
    private int _topOffset;
    private PlayerState _player;
    private Army _selectedArmy;
    private UILabel _countLabel;
    private UIScrollView _scrollView;
    private List<MarchQueueItem> _items;

    protected void _InitializeDialog(PlayerState player)
    {
        DialogState state = new DialogState();
        state.owner = this;
        _player = player;
        _player.Report.Armies.CollectionChanged += OnArmiesChanged;
        _backgroundMode = UIDialog.BackgroundMode.LightDismiss;
        _fullScreenEffect = UIDialog.FullScreenEffect.Disabled;
        state.panelSize = ScreenInfo.GetSize();
        state.frameSprite = MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648945580));
        state.frameSprite.height = (int)state.panelSize.y;
        // Shifts the dialog left by half the panel width plus half the frame width, the latter
        // halved as an integer. A width of 1280 and a frame of 400 give x = -840.
        DialogObject.transform.localPosition = new Vector3(state.panelSize.x / -2f - state.frameSprite.width / 2, 0f, DialogObject.transform.localPosition.z);
        _countLabel = MineriaExtensions.GetChild<UILabel>(DialogObject, MessageFactory.LookupString(1648945496));
        _scrollView = MineriaExtensions.GetChild<UIScrollView>(DialogObject, MessageFactory.LookupString(1648886767));
        // Sets the first row's y to half of the height left after 350 units, minus 80. A height of
        // 720 gives 185 - 80 = 105, so rows sit at 105, -135, -375 and so on.
        _topOffset = (int)(state.panelSize.y - 350f) / 2 - 80;
        _items = new List<MarchQueueItem>();
        Refresh();
        MineriaExtensions.GetEventListener(DialogObject, MessageFactory.LookupString(1648945481)).onClick = new UIEventListener.VoidDelegate(state.Execute);
        UpdateManager.BeginInvoke(new Action(state.Execute));
    }

    protected override void _DestroyDialog()
    {
        // Without this, the armies collection would keep calling Refresh on the destroyed dialog
        // and its disposed rows.
        _player.Report.Armies.CollectionChanged -= OnArmiesChanged;
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].Dispose();
        }
        base._DestroyDialog();
    }

    private void OnArmiesChanged(object sender, CollectionChangedEventArgs e)
    {
        Refresh();
    }

    private void Refresh()
    {
        _countLabel.text = string.Format(MessageFactory.LookupString(1648894537), _player.Report.Armies.Count, _player.MainCity.MaxMarchQueue);
        // Extra rows are removed from the front. Every row is bound again by index below, so it
        // does not matter which row object goes.
        while (_items.Count > _player.Report.Armies.Count)
        {
            MarchQueueItem removed = _items[0];
            _items.RemoveAt(0);
            removed.Dispose();
        }
        while (_items.Count < _player.Report.Armies.Count)
        {
            MarchQueueItem added = new MarchQueueItem(_scrollView.gameObject);
            added.SetClickHandler(new Callback<MarchQueueItem>(Select));
            _items.Add(added);
        }
        bool selectionFound = false;
        for (int i = 0; i < _player.Report.Armies.Count; i++)
        {
            _items[i].SetArmy(_player.Report.Armies[i]);
            _items[i].UIObject.transform.localPosition = new Vector3(0f, _topOffset - 240 * i, 0f);
            // Selection follows the ArmyID, not the position, so it survives reordering. Only the
            // first match reselects.
            if (!selectionFound && _selectedArmy != null && _selectedArmy.ArmyID == _items[i].GetArmy().ArmyID)
            {
                Select(_items[i]);
                selectionFound = true;
            }
        }
        // If the remembered army is gone, the selection is cleared and the marker hidden.
        if (!selectionFound)
        {
            _selectedArmy = null;
            MineriaExtensions.GetChild(_scrollView, new object[] { MessageFactory.LookupString(1648893691) }).SetActive(false);
        }
    }

    private void Select(MarchQueueItem item)
    {
        _selectedArmy = item.GetArmy();
        MineriaExtensions.GetChild(_scrollView, new object[] { MessageFactory.LookupString(1648893691) }).SetActive(true);
        TweenPosition.Begin(MineriaExtensions.GetChild(_scrollView, new object[] { MessageFactory.LookupString(1648893691) }), 0.2f, item.UIObject.transform.localPosition);
    }

    public static MarchQueueDialog Open(PlayerState player)
    {
        return UIDialog.CreateDialog<MarchQueueDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648945524), player);
    }

    private sealed partial class DialogState
    {
        internal Vector2 panelSize;
        internal UISprite frameSprite;
        internal MarchQueueDialog owner;
    }
}
