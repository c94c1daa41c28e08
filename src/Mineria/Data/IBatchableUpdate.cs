namespace Mineria.Data
{
    /// <summary>
    /// Changes made between BeginUpdate and EndUpdate are reported together at EndUpdate.
    /// </summary>
    public interface IBatchableUpdate
    {
        void BeginUpdate();
        void EndUpdate();
    }
}
