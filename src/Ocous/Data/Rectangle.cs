namespace Ocous.Data
{
    /// <summary>
    /// Mineria.Data.Rectangle under the name some callers use.
    /// </summary>
    public class Rectangle : Mineria.Data.Rectangle
    {
    }
}
