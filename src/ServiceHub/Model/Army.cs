namespace ServiceHub.Model
{
    /// <summary>
    /// An army of the player on the world map; its members come with the jobs that use them.
    /// </summary>
    public sealed class Army
    {
    }
}
