/*
 * Maps one row's columns A, B, D, H, J and K to two codes, a territory kind, a label and localized
 * title and description.
 */
using Mineria.GUI;

public sealed class MapRecord
{
    [Column("A")]
    public int PrimaryCode;

    [Column("B")]
    public int SecondaryCode;

    [Column("D")]
    public RewardKind Territory;

    [Column("H")]
    public string Label;

    [Column("J")]
    public LocalizedStringPhrase Title;

    [Column("K")]
    public LocalizedStringPhrase Description;
}
