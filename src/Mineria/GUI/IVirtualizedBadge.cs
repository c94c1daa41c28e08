namespace Mineria.GUI
{
    /// <summary>
    /// A cell of a grid of badges.
    /// </summary>
    public interface IVirtualizedBadge : IVirtualizedListItem2
    {
    }
}
