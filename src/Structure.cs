/// <summary>
/// The states of a building as its State column holds them.
/// </summary>
public static class Structure
{
    public static class StructureState
    {
        public const long Upgrading = 0;
        public const long Complete = 1;
    }
}
