/*
 * Dialog that shows list entries for a category and requests them with EventsCommand.
 * _InitializeDialog checks the event cache to see whether targetId is tagged on the category's
 * event, sets the label and list view, then sends the first request. DispatchRequest builds each
 * request and hands the reply to PickerState.OnResponse.
 */
using System;
using Mineria.Data;
using Mineria.GUI;
using UnityEngine;

public sealed partial class GroupPickerDialog : UIDialog
{
	private VirtualizedListView _listView;
	
	private ObservableList<ListEntry> _data;

    protected void _InitializeDialog(string targetId, string category)
    {
        InitState state = new InitState();
        state.targetId = targetId;
        state.category = category;
        state.dialog = this;
        _backgroundMode = BackgroundMode.BlockedAndTapToDismiss;
		_fullScreenEffect = FullScreenEffect.Disabled;
		
		// isJoined is false when the cache has no event for the category.
		TimedEventInfo eventInfo = EventStatCache.Instance.GetEvent(state.category);
		state.isJoined = eventInfo != null && eventInfo.ContainsTag(state.targetId);
		
		UILabel loadingLabel = MineriaExtensions.GetChild<UILabel>(DialogObject, new object[] { MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648886201) });
		if (state.isJoined)
		{
			loadingLabel.text = Localization.Get(MessageFactory.LookupString(1648924293));
		}
		else
		{
			loadingLabel.text = Localization.Get(MessageFactory.LookupString(1648924322));
		}
		
		_data = new ObservableList<ListEntry>();

		_listView = MineriaExtensions.GetChild<VirtualizedListView>(DialogObject, new object[] { MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648918057) });
		_listView.Factory = new ListItemFactory6(false, state.OnItemSelected);
		_listView.Data = _data;
		
		UIWidget widget = _listView.GetComponent<UIWidget>();
		// Places the list relative to screen height. With a height of 1024, y = (1024 - 208) / 2 -
		// 48 = 360.
		widget.transform.localPosition = new Vector3(4f, (ScreenInfo.GetSize().y - 208f) / 2f - 48f, 0f);

		this.DispatchRequest(null, state.isJoined, state.targetId, state.category);
    }
	
	/// <summary>
	/// With no entry, it requests targetId with mode 1 if joined and 0 otherwise. A guild-group
	/// entry forces mode 0 and is requested only when its GroupId matches the player's guild id,
	/// ignoring case. Any other entry, or an empty id, sends nothing.
	/// </summary>
	private void DispatchRequest(ListEntry entry, bool isJoined, string targetId, string category)
	{
		PickerState state = new PickerState();
		state.dialog = this;
		state.sendMode = isJoined ? 1 : 0;
		string lookupId = null;
		if (entry != null)
		{
			if (entry.IsGuildGroup)
			{
				state.sendMode = 0;
				if (PlayerState.Current.GuildInfo != null && string.Equals(entry.GroupId, PlayerState.Current.GuildInfo.GuildID, StringComparison.OrdinalIgnoreCase))
				{
					lookupId = entry.GroupId;
				}
			}
		}
		else
		{
			lookupId = targetId;
		}

		if (!string.IsNullOrEmpty(lookupId))
		{
			new EventsCommand().Send(new EventsRequest()
			{
				TargetId = lookupId,
				Category = category,
				Mode = state.sendMode,
			}).SetCallback(new CommandBase<EventsRequest, EventsResponse>.Callback(state.OnResponse));
		}
	}

    /// <summary>
    /// Releases the list view and its data before the base teardown.
    /// </summary>
    protected override void _DestroyDialog()
    {
		PrefabUtils.ReleaseObject(ref _listView);
		PrefabUtils.ReleaseObject(ref _data);
        base._DestroyDialog();
    }

    public static GroupPickerDialog Open(string targetId, string category)
    {
        return UIDialog.CreateDialog<GroupPickerDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648924384), targetId, category);
    }

	private sealed partial class PickerState
	{
		/// <summary>
		/// Context for the response callback: the mode that was sent and the owning dialog.
		/// </summary>
		internal int sendMode;
		internal GroupPickerDialog dialog;
	}

	private sealed partial class InitState
	{
		/// <summary>
		/// Context for the list's selection callback.
		/// </summary>
		internal bool isJoined;
		internal string targetId;
		internal string category;
		internal GroupPickerDialog dialog;
	}
}
