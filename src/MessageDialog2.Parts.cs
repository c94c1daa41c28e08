public sealed partial class MessageDialog2
{
    // Runs once the panel is laid out: the text starts at its top.
    private void OnShowCompleted()
    {
        DialogObject.GetChild<UIScrollView>(MineriaExtensions_UIPanel.Pattern_ListView).ResetPosition();
    }
}
