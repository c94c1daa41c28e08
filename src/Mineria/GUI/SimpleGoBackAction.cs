using System;

namespace Mineria.GUI
{
    /// <summary>
    /// A back action that makes the dialog again through the handler given.
    /// </summary>
    public sealed class SimpleGoBackAction : IHostedDialogBackAction
    {
        public delegate IHostedDialog CreateHostedDialogHandler(IHostingDialog host, IHostedDialog previous);

        private readonly CreateHostedDialogHandler handler;
        private readonly Type dialogType;

        public SimpleGoBackAction(CreateHostedDialogHandler handler, Type dialogType)
        {
            this.handler = handler;
            this.dialogType = dialogType;
        }

        public Type DialogType
        {
            get { return dialogType; }
        }

        /// <summary>
        /// Each call runs the handler again, so going back builds a new dialog instead of restoring
        /// one. DialogType is only reported and is never checked against what the handler returns.
        /// </summary>
        public IHostedDialog GoBack(IHostingDialog host, IHostedDialog previous)
        {
            return handler(host, previous);
        }
    }
}
