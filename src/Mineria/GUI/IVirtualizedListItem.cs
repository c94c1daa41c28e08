using System;

namespace Mineria.GUI
{
    /// <summary>
    /// A row of a VirtualizedListView: shows Data, the item at Index of the Total the list holds.
    /// </summary>
    public interface IVirtualizedListItem : IDisposable
    {
        UIWidget Item { get; }

        object Data { get; set; }

        int Index { get; set; }

        int Total { get; set; }
    }
}
