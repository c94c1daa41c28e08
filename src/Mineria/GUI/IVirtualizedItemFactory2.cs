using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// Makes the cells of a VirtualizedListView2, each under the container given.
    /// </summary>
    public interface IVirtualizedItemFactory2
    {
        IVirtualizedListItem2 Create(GameObject container);
    }
}
