using Mineria.GUI;

/// <summary>
/// The arena's own dialog; ArenaStatusButton releases one left open before a tap opens another page.
/// </summary>
public sealed class ArenaDialog : UIDialog
{
}
