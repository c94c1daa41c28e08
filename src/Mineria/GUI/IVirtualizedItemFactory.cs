using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// Makes the rows of a VirtualizedListView, each under the container given.
    /// </summary>
    public interface IVirtualizedItemFactory
    {
        IVirtualizedListItem Create(GameObject container);
    }
}
