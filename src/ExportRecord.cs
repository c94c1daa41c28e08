/*
 * Data record whose label, receipt entries and creation time carry Column attributes.
 */
using System;

public sealed class ExportRecord
{
    [Column("A")]
    public string Label;
    [Column("B")]
    public AppleInAppPurchaseReceipt[] Entries;
    [Column("C")]
    public DateTime CreatedAt;

    public ExportRecord()
    {
    }
}
