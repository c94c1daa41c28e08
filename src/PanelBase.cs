/// <summary>
/// The panel that shows an event's detail (a WaitingListPanel) and whose buttons it serves.
/// </summary>
public class PanelBase
{
}
