namespace Mineria.Data
{
    /// <summary>
    /// There is no Reset action: clearing is raised as Remove with every removed item.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Replace
    }
}
