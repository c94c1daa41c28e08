using Mineria.GUI;

public sealed partial class AccountListControl
{
    private sealed partial class DialogContext
    {
        // A kingdom chosen in the dialog gets a new account of the same player there, which then logs in
        // from the splash scene; the busy mark shows until the reply.
        internal void OnSelectionClosed(UIDialog closed)
        {
            if (dialog.SelectedIndex < 0)
                return;
            SelectionContext selection = new SelectionContext { account = Account.GetCurrent(), selectedCandidates = candidateSet, parent = this };
            new CreateAccountCommand().Send(new MoveRequest
            {
                Kingdom = selection.selectedCandidates.candidates[dialog.SelectedIndex].Code,
                DeviceId = ScreenInfo.GetDeviceId(),
                mpo = DeviceInfo.Capture()
            }).SetCallback((response, connection) => ConfirmActionDialog._onDisbandResponse(selection.account, response));
        }
    }
}
