/// <summary>
/// Creates instances of the <see cref="ItemListRow" /> class
/// </summary>
public sealed class ItemListFactory : Mineria.GUI.IVirtualizedItemFactory2
{
	// The default callback used to update the display
	private Callback<ItemListRow> _updater;

	// Constructor
	public ItemListFactory(Callback<ItemListRow> updater)
	{
		_updater = updater;
	}

	// Factory method for creating the virtualization container
	public Mineria.GUI.IVirtualizedListItem2 Create(UnityEngine.GameObject prefab)
	{
		// Every item made by this factory shares the one updater given to the constructor.
		return new ItemListRow(prefab, _updater);
	}
}
