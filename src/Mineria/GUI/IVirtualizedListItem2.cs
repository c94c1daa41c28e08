using System;

namespace Mineria.GUI
{
    /// <summary>
    /// A cell of a VirtualizedListView2: its widget, showing Data.
    /// </summary>
    public interface IVirtualizedListItem2 : IDisposable
    {
        UIWidget Item { get; }

        object Data { get; set; }
    }
}
