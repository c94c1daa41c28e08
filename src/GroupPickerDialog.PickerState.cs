using Mineria.Network;

public sealed partial class GroupPickerDialog
{
    private sealed partial class PickerState
    {
        /// <summary>
        /// Takes the event as the server now has it and lists the entries of its group.
        /// </summary>
        internal void OnResponse(EventsResponse response, PropertyChange change)
        {
            if (!BaseResponse.SUCCESS(response))
                return;
            if (response.Events != null)
                foreach (TimedEventInfo timedEvent in response.Events)
                    EventStatCache.Instance.SetEvent(timedEvent);
            if (dialog.IsDisposed)
                return;
            dialog._data.Clear();
            if (response.Entries != null)
                dialog._data.AddRange(response.Entries);
        }
    }
}
