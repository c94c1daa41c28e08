/*
 * Builds ArmyListItem2 rows for a virtualized list, passing every row the one callback given at
 * construction.
 */
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Item list factory.
/// </summary>
public sealed class ListItemFactory5 : IVirtualizedItemFactory
{
	ArmyListItem2.ItemAction _callback;

	public ListItemFactory5( ArmyListItem2.ItemAction callback )
	{
		_callback = callback;
	}

	public IVirtualizedListItem Create( GameObject container )
	{
		return new ArmyListItem2( container, _callback );
	}
}
