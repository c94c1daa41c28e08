/*
 * Holds one battle's record as public fields, each tagged with a Column attribute letter from A to
 * K; the long tick fields record the battle's timing.
 */
using ServiceHub.Model;

public sealed class BattleReport
{
	[Column("A")]
	public string Name;

	[Column("B")]
	public long StartTicks;

	[Column("C")]
	public long EndTicks;

	[Column("D")]
	public long ElapsedTicks;

	[Column("E")]
	public long TotalTicks;

	[Column("F")]
	public Troop LeadTroop;

	[Column("G")]
	public int TroopCount;

	[Column("H")]
	public int Distance;

	[Column("I")]
	public ResourceLoot Loot;

	[Column("J")]
	public Troop[] Troops;

	[Column("K")]
	public int Casualties;
}
