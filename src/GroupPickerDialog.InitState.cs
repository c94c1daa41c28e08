public sealed partial class GroupPickerDialog
{
    private sealed partial class InitState
    {
        /// <summary>
        /// Forwards the picked entry together with this state's join flag, target and category.
        /// </summary>
        internal void OnItemSelected(ListEntry entry)
        {
            dialog.DispatchRequest(entry, isJoined, targetId, category);
        }
    }
}
