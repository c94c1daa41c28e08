/// <summary>
/// Displays a list of valid items for a specific slot
/// </summary>
public sealed class ItemListDialog2 : BadgeGridDialog
{
	// The arguments this dialog was opened with
	private ItemListDialog2.ItemListArgs _args;

	// The master feed of data for this dialog
	private Mineria.Data.ObservableList<ItemData2> _items;

	// Cached comparison used for sorting
	private static System.Comparison<ItemData2> s_comparison;

	// Constructor
	public ItemListDialog2()
	{
	}

	// Gets the action used to go back to the most derived dialog
	public override Mineria.GUI.IHostedDialogBackAction BackAction 
	{ 
		get
		{
			// Going back rebuilds the dialog from the same _args, so the filters and view are
			// kept.
			return new Mineria.GUI.SimpleGoBackAction((a, b) => _createDialog(a, b), base.GetType());
		}
	}

	// Initializes this dialog
	protected override void InitializeView(UnityEngine.GameObject prefab, object args)
	{
		// Any other argument type leaves _args null, and the next line throws.
		_args = args as ItemListDialog2.ItemListArgs;
		SetTitle(ItemAttribute.GetTypeTitle(_args.ItemType));
		grid.BadgeSize = new UnityEngine.Vector2(580.0f, 600.0f);
		grid.BadgeMargin = new UnityEngine.Vector2(24.0f, 24.0f);
		tapToDismiss = true;
		hideHeader = true;
		_items = new Mineria.Data.ObservableList<ItemData2>();
		foreach (ItemData2 entry in PlayerStats.Current.Info)
		{
			if (entry.AttributeType == _args.ItemType)
			{
				// A negative SubType turns the sub-type filter off. Otherwise attribute 19 must be
				// present and equal to it.
				if (_args.SubType >= 0 && (!entry.HasAttribute(19) || entry.GetAttributeValue(19) != _args.SubType))
				{
					continue;
				}
				// && binds tighter than ||: shop items are always listed, and other items only
				// when the view is not Default and the player owns at least one.
				if (entry.IsShopItem || _args.View != DialogType.ViewMode.Default && PlayerState.Current.GetItemCount(entry.ItemId) > 0)
				{
					_items.Add(entry);
				}
			}
		}

		// SORTING
		_items.Sort(s_comparison ?? (s_comparison = (m, n) =>
		{
			return (m.MaxStack == n.MaxStack ? m.ItemId.CompareTo(n.ItemId) : m.MaxStack.CompareTo(n.MaxStack));
		}));

		// Populate the control's view
		grid.Factory = new ItemGridBadgeFactory(ItemBadgeStyle.Kind.Default, _args.Lord != null, (l) => { _openCostsDialog(l); });
		grid.Data = _items;
	}

	// Handles the on-click event on a button within the user interface
	private void _openCostsDialog(ItemGridBadge button)
	{
		// Fallback when no UI camera is active: center the popup on the screen.
		var centerPos = ScreenInfo.GetSize() / 2.0f;
		if (UICamera.current != null)
		{
			// Converts the button's world position to screen pixels and divides by GetPixelsPerUnit() to get UI
			// units.
			centerPos = (UICamera.current.GetComponent<UnityEngine.Camera>().WorldToScreenPoint(button.UIObject.transform.position) / ScreenInfo.GetPixelsPerUnit());
		}
		// A 200×200 rect centered on the button: a center of (500, 300) gives (400, 200, 200,
		// 200).
		_openCostsDialog(button, new UnityEngine.Rect(centerPos.x - 100.0f, centerPos.y - 100.0f, 200.0f, 200.0f));
	}

	// Handles the on-click event on a button within the user interface
	private void _openCostsDialog(ItemGridBadge button, UnityEngine.Rect source)
	{
		var dialog = DialogType.Open(source, button.GetItemInfo(), _args.Lord, _args.View);
		dialog.OnDialogClosed += _dialog_OnDialogClosed;
	}

	// Filters owned entries from the inventory
	private void _filterOwnedItems()
	{
		var expired = false;
		// The index advances only when nothing is removed, so the item that shifts into slot i is
		// still checked.
		for (var i = 0; i < _items.Count;)
		{
			if (!_items[i].IsShopItem && PlayerState.Current.GetItemCount(_items[i].ItemId) == 0)
			{
				_items.RemoveAt(i);
				expired = true;
			}
			else
			{
				i++;
			}
		}
		// Redraws only when something was removed.
		if (expired)
		{
			grid.UpdateView();
		}
	}

	// Releases instance resources
	protected override void _DestroyDialog()
	{
		switch (_args.ItemType)
		{
			// Types 2 and 6 are keyed by item type, type 9 by sub-type.
			case 2:
				if (GameContext.Current.CountUnseenOfType(2) > 0)
				{
					GameContext.Current.MarkTypeSeen(2);
				}
				break;
			case 6:
				if (GameContext.Current.CountUnseenOfType(6) > 0)
				{
					GameContext.Current.MarkTypeSeen(6);
				}
				break;
			case 9:
				if (GameContext.Current.CountUnseenOfKind(_args.SubType) > 0)
				{
					GameContext.Current.MarkKindSeen(_args.SubType);
				}
				break;
		}
		// The base teardown runs before the item list is released.
		base._DestroyDialog();
		PrefabUtils.ReleaseObject(ref _items);
	}

	// Opens the item list dialog
	public static ItemListDialog2 Open(Mineria.GUI.IHostingDialog host, int itemType, int itemSubType, ServiceHub.Model.LordInfo lord, DialogType.ViewMode initialView)
	{
		var dialog = Mineria.GUI.UIDialog.CreateDialog<ItemListDialog2>(host, "Dialog/Resource/InventorySelector", new ItemListDialog2.ItemListArgs
		{
			ItemType = itemType,
			Lord = lord,
			SubType = itemSubType,
			View = initialView
		});
		// The caller's host takes the new dialog in before it is returned.
		host.HostDialog(dialog);
		return dialog;
	}

	// Recreates this dialog with the same arguments
	private Mineria.GUI.IHostedDialog _createDialog(Mineria.GUI.IHostingDialog host, Mineria.GUI.IHostedDialog child)
	{
		return Mineria.GUI.UIDialog.CreateDialog<ItemListDialog2>(host, "Dialog/Resource/InventorySelector", _args);
	}

	// Handles the on-close event
	private void _dialog_OnDialogClosed(Mineria.GUI.UIDialog which)
	{
		_filterOwnedItems();
	}

	// Arguments used to open this dialog
	private sealed class ItemListArgs
	{
		public int ItemType;
		public int SubType;
		public DialogType.ViewMode View;
		public ServiceHub.Model.LordInfo Lord;
	}

}
