/// <summary>
/// What a store product asks of the player before it is offered: a main city level.
/// </summary>
public sealed class ProductRequirement
{
    [Column("A")]
    public int Level;
}
