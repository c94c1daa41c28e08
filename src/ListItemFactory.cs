/*
 * Produces ArmyOfficerSlotListItem wrappers for the GameObjects handed to it by a virtualized
 * list.
 */
using Mineria.GUI;
using UnityEngine;

public sealed class ListItemFactory : IVirtualizedItemFactory2
{
	public IVirtualizedListItem2 Create(GameObject listItemObject)
	{
		return new ArmyOfficerSlotListItem(listItemObject);
	}
}
