/*
 * Holds one player row as public fields, each tagged with a Column attribute letter from A to I,
 * mixing text and integer values.
 */
using System;

public sealed class PlayerRecord
{
	[Column("A")]
	public int Index;

	[Column("B")]
	public string Title;

	[Column("C")]
	public string Description;

	[Column("D")]
	public string Owner;

	[Column("E")]
	public int Level;

	[Column("F")]
	public int Rank;

	[Column("G")]
	public int Score;

	[Column("H")]
	public int Slot;

	[Column("I")]
	public int Status;
}
