using Mineria.Data;

/// <summary>
/// The area of a continent that the player's guild holds, in regions.
/// </summary>
public sealed class GuildArea
{
    public Rectangle Bounds;
}
