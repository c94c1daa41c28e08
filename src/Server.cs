/// <summary>
/// Constants of the server's data.
/// </summary>
public static class Server
{
    public static class Continent
    {
        public const int NoCheckTechLevel = 0;
        public const int CheckEquivalentTechLevel = 1;
    }
}
