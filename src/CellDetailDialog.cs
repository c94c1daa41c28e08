/*
 * Shows a full-screen detail view of one map cell, built inside a red full-screen host by
 * OpenForCell. When the cell's continent is the player's current continent, the dialog builds an
 * observer area beside a three-entry menu bar and a virtualized list that shows either
 * subscriptions or items. For any other continent, the menu and list are hidden and the observer
 * area takes the whole view. Menu clicks toggle between the area and the list. Items are fetched
 * from the server the first time their entry is chosen, and a reply is shown only if that entry is
 * still selected.
 */
using System.Collections.Generic;

using UnityEngine;
using Mineria.GUI;
using Mineria.Data;
using Mineria.Network;
using Mineria.Utils;
using ServiceHub.Model;

public sealed class CellDetailDialog : UIDialog, IHostedDialog, IHostedDialogBackAction, System.IDisposable
{
	//data
	private AreaForObserver _area;
	private ScrollList _menuBar;
	private VirtualizedListView _quads;
	private ObservableList<PlayerRecord>	_subscriptions;
	private ObservableList<ItemData>		_items;
	/// <summary>
	/// ItemId of the menu entry last handled by _OnSelectedMenu, null until the first selection; it
	/// filters out repeat clicks and tells the server callback whether the item list is on screen.
	/// </summary>
	private string _menuTag;
	private UILabel _quadsTitle;

	//constructor
	public CellDetailDialog()
	{
	}

	//inherited
	public bool OnBack(IHostingDialog host)
	{
		return true;
	}

	//inherited
	public void OnRemoved(IHostingDialog host, IHostedDialog childrenDialog)
	{
		// A null child means this dialog itself is leaving and is disposed; with a non-null child
		// it is only hidden, so GoBack can reactivate the same object with its state kept.
		if (childrenDialog == null)
		{
			Dispose();
		}
		else
		{
			DialogObject.SetActive(false);
		}
	}

	//inherited
	public UIDialog Dialog
	{
		get { return this; }
	}
	
	//inherited
	public IHostedDialogBackAction BackAction
	{
		get { return this; }
	}
	
	//inherited
	public IHostedDialog GoBack(IHostingDialog host, IHostedDialog childrenDialog)
	{
		DialogObject.SetActive(true);
		// The host title is set again with the same key used in _InitializeDialog, so the title
		// matches this dialog after it is shown again.
		_host.Title = Localization.Get(MessageFactory.LookupString(1648925979));
		return this;
	}
	
	//inherited
	public System.Type DialogType
	{
		get { return GetType(); }
	}
	
	//private
	private void _InitializeDialog(MapCell cell)
	{
		_host.Title = Localization.Get(MessageFactory.LookupString(1648925979));

		// Only the player's own continent gets the menu and the lists; the comparison is by
		// continent name.
		if (cell.Continent.Name == PlayerState.Current.Continent.Name)
		{
			// The area is 580 units narrower than the host view to leave room for the list panel,
			// which uses the same 580 in its ViewSize; for example, a 1920-wide view gives a
			// 1340-wide area.
			_area = new AreaForObserver (
				MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648926668)),
				new Rect(0, _host.ViewRect.y, _host.ViewRect.width - 580, _host.ViewRect.height), cell);
			_menuBar = new ScrollList(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648894796), MessageFactory.LookupString(1648938401)));
			var options = new List<ListItem>();
			options.Add(new ListItem {
				ItemId = MessageFactory.LookupString(1648926717),
				Title = Localization.Get(MessageFactory.LookupString(1648926702)),
				Symbol = MessageFactory.LookupString(1648926603),
				SymbolSize = new Vector2(64, 64)
			});
			options.Add(new ListItem {
				ItemId = MessageFactory.LookupString(1648926654),
				Title = Localization.Get(MessageFactory.LookupString(1648926548)),
				Symbol = MessageFactory.LookupString(1648926543),
				SymbolSize = new Vector2(66, 92)
			});
			options.Add(new ListItem {
				ItemId = MessageFactory.LookupString(1648926560),
				Title = Localization.Get(MessageFactory.LookupString(1648926484)),
				Symbol = MessageFactory.LookupString(1648923309),
				SymbolSize = new Vector2(64, 64)
			});
			// The ItemIds given here are the same keys _OnSelectedMenu compares against, so an id
			// changed in one place must change in the other.
			_menuBar.SetListItem(null, options.ToArray());
			_menuBar.AddItemClickCallback(_OnSelectedMenu);
			_InArrangeMenuBar();
			_subscriptions = new ObservableList<PlayerRecord>();
			// Subscriptions are copied once, at initialization, into a list owned by this dialog
			// and released in _DestroyDialog.
			_subscriptions.AddRange(Mailbox.Current.subscriptions);
			_quadsTitle = MineriaExtensions.GetChild<UILabel>(DialogObject, MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648935345));
			_quads = MineriaExtensions.GetChild<VirtualizedListView>(DialogObject, MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648918057));
			_quads.ScrollView = MineriaExtensions.GetChild<UIScrollView>(DialogObject, MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767));
			_quads.Panel = MineriaExtensions.GetChild<UIPanel>(DialogObject, MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767));
			// The list viewport is the screen size less 580 in width, matching the area offset,
			// and less 128 in height.
			_quads.ViewSize = ScreenInfo.GetSize() - new Vector2(580, 128);
			// Selecting the first menu entry is deferred to a later update; _OnIdleForAFrame
			// checks IsDisposed because the dialog may close in between.
			UpdateManager.BeginInvoke(_OnIdleForAFrame);
		}
		else
		{
			// Off-continent path: the menu bar and list are hidden, and the container's left
			// anchor is set to zero so it spans the freed space.
			MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648894796)).SetActive(false);
			MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767)).SetActive(false);
			var widget = MineriaExtensions.GetChild<UIWidget>(DialogObject, MessageFactory.LookupString(1648894722));
			widget.leftAnchor.Set(0, 0);
			// Depths are recomputed after children are hidden and the anchor is changed.
			DepthSorter.UpdateDepths(widget.gameObject);
			_area = new AreaForObserver (
				MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648926668)),
				new Rect(0, _host.ViewRect.y, _host.ViewRect.width, _host.ViewRect.height), cell);
		}
	}

	//private
	private void _OnSelectedMenu(ScrollList menu, ListItem obj, bool loaded)
	{
		// Clicking the entry already selected does nothing, so the list is not reset and no extra
		// request is sent.
		if (obj.ItemId != _menuTag)
		{
			string item = obj.ItemId;
			// A null ItemId matches no branch, but it is still recorded as the current tag below.
			if (item != null)
			{
				if (item == MessageFactory.LookupString(1648926717))
				{
					_InStartGame();
				}
				else if (item == MessageFactory.LookupString(1648926654))
				{
					_InShowSubscriptions();
				}
				else if (item == MessageFactory.LookupString(1648926560))
				{
					_InListItems();
				}
			}
			_menuTag = obj.ItemId;
		}
	}
	
	//private
	private void _InStartGame()
	{
		_area.GetRoot().SetActive(true);
		_quads.ScrollView.gameObject.SetActive(false);
	}
	
	//private
	private void _InShowSubscriptions()
	{
		_area.GetRoot().SetActive(false);
		_quads.ScrollView.gameObject.SetActive(true);
		// The list is reset before its factory and data are swapped, so entries built by the
		// previous factory are cleared.
		_quads.Reset();
		_quads.Factory = new SubscriptionEntryFactory();
		_quads.Data = _subscriptions;
		_quadsTitle.text = Localization.Get(MessageFactory.LookupString(1648926548));
	}
	
	//private
	private void _InListItems()
	{
		_area.GetRoot().SetActive(false);
		_quads.ScrollView.gameObject.SetActive(true);
		_quads.Reset();
		_quads.Factory = new ItemEntryFactory();
		// Until the first successful reply, _items is null and the list is given no data; the
		// callback fills it in later.
		_quads.Data = _items;
		_quadsTitle.text = Localization.Get(MessageFactory.LookupString(1648926484));
		// A request is sent whenever this entry is selected while _items is still null, for
		// example after a failed reply.
		if (_items == null)
		{
			new BuildCommand()
			.Send(new BuildRequest())
			.SetCallback(_LoadListFromServerCallback);
		}
	}

	//private
	private void _InArrangeMenuBar()
	{
		// Places the menu bar near the top edge: y = height / 2 - 58, so a 1080-high view puts it
		// at 482.
		_menuBar.GetUIObject().transform.localPosition = new Vector3(0, _host.ViewRect.height / 2 - 58, 0);
	}

	//inherited
	protected override void _DestroyDialog()
	{
		// Every object this dialog created is released before the base teardown runs.
		PrefabUtils.ReleaseObject(ref _area);
		PrefabUtils.ReleaseObject(ref _menuBar);
		PrefabUtils.ReleaseObject(ref _quads);
		PrefabUtils.ReleaseObject(ref _subscriptions);
		PrefabUtils.ReleaseObject(ref _items);
		base._DestroyDialog();
	}

	//static
	public static CellDetailDialog OpenForCell(MapCell cell)
	{
		// The host is created first so the dialog can be built against it with the cell as its
		// parameter, then handed to the host for display.
		var host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowRed();
		var dialog = UIDialog.CreateDialog<CellDetailDialog>(host, MessageFactory.LookupString(1648926513), cell);
		host.HostDialog(dialog);
		return dialog;
	}
	
	//event handler
	private void _OnIdleForAFrame()
	{
		if (!IsDisposed)
		{
			// Activates the menu entry whose id is the first option added in _InitializeDialog.
			_menuBar.SetActive(MessageFactory.LookupString(1648926717));
		}
	}
	
	//closure
	private void _LoadListFromServerCallback(BuildResponse action, PropertyChange webres)
	{
		// A failed reply, or one arriving after disposal, leaves _items null, so the next
		// selection of the item entry asks again.
		if (!IsDisposed && BaseResponse.SUCCESS(action))
		{
			_items = new ObservableList<ItemData>();
			_items.AddRange (action.entries);
			// If the user moved to another entry meanwhile, the items are only stored;
			// _InListItems shows them later without a new request.
			if (_menuTag == MessageFactory.LookupString(1648926560))
			{
				_quads.Data = _items;
			}
		}
	}
}
