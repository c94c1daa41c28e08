/*
 * Maps an army's stats, troops, formation and readiness to columns A through K; the constants give
 * the numeric army states 0 to 6.
 */
using ServiceHub.Model;

public sealed class ArmyState {
    [Column("A")]
    public int Slot = 0;
    [Column("B")]
    public int Row = 0;
    [Column("C")]
    public int Column = 0;
    [Column("D")]
    public int Speed = 0;
    [Column("E")]
    public int Attack = 0;
    [Column("F")]
    public int Defense = 0;
    [Column("G")]
    public int Health = 0;
    [Column("H")]
    public Troop[] Troops = null;
    [Column("I")]
    public BuildingInfo Formation;
    [Column("J")]
    public bool IsReady = false;
    [Column("K")]
    public int Priority = 0;

    /// <summary>The states of an army on the map (Army.State).</summary>
    public const int Idle = 0, Marching = 1, Returning = 2, Arrived = 3, Gathering = 4, Reinforcing = 5, Scouting = 6;
}
