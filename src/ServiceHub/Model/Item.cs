namespace ServiceHub.Model
{
    /// <summary>
    /// An item the player holds.
    /// </summary>
    public class Item
    {
    }
}
