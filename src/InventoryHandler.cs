/// <summary>
/// Delegate invoked with a single InventoryItem that returns nothing.
/// </summary>
public delegate void InventoryHandler(InventoryItem item);
