using System;

namespace Mineria.GUI
{
    /// <summary>
    /// Brings back a covered hosted dialog (or makes it again) when the dialog above it goes.
    /// </summary>
    public interface IHostedDialogBackAction
    {
        Type DialogType { get; }

        IHostedDialog GoBack(IHostingDialog host, IHostedDialog previous);
    }
}
