/*
 * Shows the player's items in a grid of large badges, sorted by attribute type and then by item
 * id. The first sorted item picks one factory for all badges, and a badge click opens a hint menu
 * centred on that badge. While open, the dialog listens to the player's property changes and
 * removes items whose amount has dropped to zero. Its back action rebuilds a fresh dialog from the
 * current, already pruned list.
 */
using System.Collections.Generic;

using UnityEngine;
using Mineria.GUI;
using ServiceHub.Model;

public sealed partial class ItemSelectionDialog : BadgeGridDialog
{
	//data
	private List<Item> _items = new List<Item>();

	//constructor
	public ItemSelectionDialog()
	{
	}

	//inherited
	public override IHostedDialogBackAction BackAction
	{
		// A new back action is built on each read, and it recreates the dialog from _items, so
		// removed zero-amount items stay removed after going back.
		get { return new SimpleGoBackAction(_CreateBackDialog, GetType()); }
	}

	//inherited
	protected override void InitializeView(GameObject root, object param)
	{
		tapToDismiss = true;
		hideHeader = true;
		grid.BadgeSize = new Vector2(580, 600);
		grid.BadgeMargin = new Vector2(24, 24);
		// When the parameter is not a non-empty List<Item>, the grid gets no factory or data, but
		// the player handler is still attached.
		var items = param as List<Item>;
		if (items != null && items.Count > 0)
		{
			// The caller's list is sorted in place before it is copied.
			items.Sort(_StaticSortByInfo);
			_items.AddRange(items);
			// The factory is chosen from the first sorted item alone and then used for every
			// entry.
			if (_items[0].Info.IsBuff)
			{
				grid.Factory = new PropertyDisplayFactory(ItemBadgeStyle.Kind.Full, false, _OnEntryClick);
			}
			else
			{
				grid.Factory = new ItemGridBadgeFactory(ItemBadgeStyle.Kind.Full, false, _OnCraftItemClick);
			}
			grid.Data = _items;
		}
		
		PlayerState.Current.PropertyChanged += this._OnPlayerPropertyChanged;
	}

	//static
	public static ItemSelectionDialog Open(IHostingDialog hostDialog, List<Item> items)
	{
		var dialog = UIDialog.CreateDialog<ItemSelectionDialog>(hostDialog, MessageFactory.LookupString(1648946041), items);
		hostDialog.HostDialog(dialog);
		return dialog;
	}

	//private
	private IHostedDialog _CreateBackDialog(IHostingDialog host, IHostedDialog dialog)
	{
		return UIDialog.CreateDialog<ItemSelectionDialog>(host, MessageFactory.LookupString(1648946041), _items);
	}

	//private
	private void _RemoveZeroItems()
	{
		bool refreshView = false;
		// The index advances only when nothing is removed, because RemoveAt shifts the next item
		// into position i; amounts [0, 0, 3] remove at i = 0 twice and then stop on the 3.
		for (int i = 0; i < _items.Count; /**/ )
		{
			if (_items[i].Amount == 0)
			{
				_items.RemoveAt(i);
				refreshView = true;
			}
			else ++i;
		}
		if (refreshView)
		{
			// The grid already holds this same list, so it only needs a view update when something
			// was removed.
			grid.UpdateView();
		}
	}

	//inherited
	protected override void _DestroyDialog()
	{
		// The handler is detached before base teardown, and the item list is released last.
		PlayerState.Current.PropertyChanged -= this._OnPlayerPropertyChanged;
		base._DestroyDialog();
		PrefabUtils.ReleaseObject(ref _items);
	}

	//private
	private static int _StaticSortByInfo(Item a, Item b)
	{
		// Items of the same attribute type are ordered by item id; otherwise the attribute type
		// alone decides.
		int result;
		if (a.Info.AttributeType == b.Info.AttributeType)
		{
			result = a.Info.ItemId.CompareTo(b.Info.ItemId);
		}
		else
		{
			result = a.Info.AttributeType.CompareTo(b.Info.AttributeType);
		}
		return result;
	}

	//private
	private void _ShowHintMenu(Item item, Rect hintRect)
	{
		// A failed item lookup yields null, and then no menu is shown.
		if (item != null)
		{
			var context = new ItemPopupContext();
			context.Owner = this;
			context.Popup = HintMenu.StaticShow(hintRect, item, item.GetActionForBag());
			context.Popup.AddActionHandler(context.HandleAction);
		}
	}

	//event handler
	private void _OnEntryClick(ItemBadge ent)
	{
		// The badge's screen position is divided by pixels per unit to get UI units, and a 200 by
		// 200 rect is centred on it.
		Vector3 screenpos = UICamera.current.GetComponent<Camera>().WorldToScreenPoint(ent.UIObject.transform.position) / ScreenInfo.GetPixelsPerUnit();
		this._ShowHintMenu(
			PlayerState.Current.GetItemInfoById(ent.pev().ItemId),
			new Rect(screenpos.x - 100, screenpos.y - 100, 200, 200));
	}

	//event handler
	private void _OnCraftItemClick(ItemGridBadge ent)
	{
		Vector3 screenpos = UICamera.current.GetComponent<Camera>().WorldToScreenPoint(ent.UIObject.transform.position) / ScreenInfo.GetPixelsPerUnit();
		this._ShowHintMenu(
			PlayerState.Current.GetItemInfoById(ent.GetItemInfo().ItemId),
			new Rect(screenpos.x - 100, screenpos.y - 100, 200, 200));
	}
	
	//event handler
	private void _OnPlayerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// Any player property change triggers a full scan, whatever the property name.
		_RemoveZeroItems();
	}

	//closure
	private sealed partial class ItemPopupContext
	{
		internal HintMenu Popup;
		internal ItemSelectionDialog Owner;
	}
}
