namespace ServiceHub.GUI
{
    /// <summary>
    /// Marks a dialog that shows a short notice over whatever screen is open.
    /// </summary>
    public interface IPersistentNotificationDialog
    {
    }
}
