/// <summary>
/// Whose side a unit on the field or the map belongs to.
/// </summary>
public enum OwnerKind
{
    Unknown,
    NotDefinedOwner,
    Army,
    Ally,
    Enemy,
    Hidden,
    Attacker,
    Defender,
    Aggressor,
}
