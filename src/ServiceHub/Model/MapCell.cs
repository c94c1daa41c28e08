namespace ServiceHub.Model
{
    /// <summary>
    /// A cell of a continent's map; its members come with the map job.
    /// </summary>
    public sealed class MapCell
    {
    }
}
