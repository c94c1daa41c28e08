/// <summary>
/// A research of a guild: the points its members donated, and its configuration (the donation options).
/// </summary>
public sealed class GuildResearch
{
    public long Points;
    public ConfigEntry Config;

    /// <summary>
    /// The configuration on that continent; every continent here has the same.
    /// </summary>
    public ConfigEntry GetConfig(Continent continent)
    {
        return Config;
    }
}
