/// <summary>
/// The factions, by their number (PlayerState.Faction).
/// </summary>
public static class FactionEnum
{
    public const int Elf = 0, Undead = 1, Human = 2, Orc = 3;
}
