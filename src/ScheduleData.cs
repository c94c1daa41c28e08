/*
 * Holds three text labels and an array of timestamps, each mapped to a lettered column.
 */
using System;

public sealed class ScheduleData
{
    [Column("A")]
    public string PrimaryLabel;
    [Column("B")]
    public string SecondaryLabel;
    [Column("C")]
    public string ThirdLabel;
    [Column("D")]
    public DateTime[] Timestamps;
}
