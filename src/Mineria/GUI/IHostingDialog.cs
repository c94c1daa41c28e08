using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// A dialog that shows hosted dialogs under its title bar, with a back button.
    /// </summary>
    public interface IHostingDialog
    {
        UIDialog Dialog { get; }

        string Title { get; set; }

        Color TitleColor { set; }

        /// <summary>
        /// The area the hosted dialogs fill.
        /// </summary>
        Rect ViewRect { get; }

        /// <summary>
        /// Shows the dialog on top; the one it covers gets OnRemoved and its back action is kept.
        /// </summary>
        void HostDialog(IHostedDialog dialog);
    }
}
