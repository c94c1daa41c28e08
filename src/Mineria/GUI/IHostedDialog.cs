namespace Mineria.GUI
{
    /// <summary>
    /// A dialog shown inside a hosting dialog, one at a time.
    /// </summary>
    public interface IHostedDialog
    {
        UIDialog Dialog { get; }

        /// <summary>
        /// What brings this dialog back after another one covered it.
        /// </summary>
        IHostedDialogBackAction BackAction { get; }

        /// <summary>
        /// False keeps the dialog when the back button is pressed.
        /// </summary>
        bool OnBack(IHostingDialog host);

        /// <summary>
        /// The dialog leaves the host's top: next is the dialog that covers it, or null when it is closed.
        /// </summary>
        void OnRemoved(IHostingDialog host, IHostedDialog next);
    }
}
