/// <summary>
/// The game's hidden strings: each is known here only by its number, and stands as a stable token
/// made of that number.
/// </summary>
public static class MessageFactory
{
    public static string LookupString(int id)
    {
        return "#" + id;
    }
}
