using System;
using ServiceHub.Model;

/// <summary>
/// An item offered to pick: the item and, for a speed-up, when the thing it speeds up ends.
/// </summary>
public sealed class ItemOffer
{
    public Item Item;

    public DateTime? ExpireTime;
}
