namespace Ocous.Data
{
    /// <summary>
    /// Mineria.Data.ObservableList under the name some callers use.
    /// </summary>
    public class ObservableList<T> : Mineria.Data.ObservableList<T>
    {
    }
}
