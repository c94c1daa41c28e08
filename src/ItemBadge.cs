/// <summary>
/// Provides a badge for <see cref="ServiceHub.Model.Item" /> objects
/// </summary>
public sealed class ItemBadge : ItemBadgeBase, Mineria.GUI.IVirtualizedBadge
{
	// The sizeable frame for this badge
	private UIWidget _frame;

	// Constructor
	public ItemBadge(UnityEngine.GameObject prefab)
		: base(prefab)
	{
		_frame = UIObject.GetComponent<UIWidget>();
	}

	// Gets the underlying control represented by this badge
	public UIWidget Item
	{
		get
		{
			return _frame;
		}
	}

	// Sets the data for this item
	public object Data
	{
		set
		{
			// Other value types skip ShowItem; the name lookup below still runs against whatever pev()
			// holds.
			if (value is ItemData2)
			{
				ShowItem(value as ItemData2);
			}
			else if (value is ServiceHub.Model.Item)
			{
				ShowItem(value as ServiceHub.Model.Item);
			}
			if (pev() != null)
			{
				// Attribute 8 is taken as the definition id for the name lookup.
				var definition = ItemDefinition.FindById(pev().GetAttributeValue(8));
				if (definition != null)
				{
					fbf(definition.Name);
				}
			}
		}
		get
		{
			return pev();
		}
	}

}
