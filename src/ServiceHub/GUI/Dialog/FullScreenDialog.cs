/*
 * Keeps a history of hosted pages inside one full-screen frame. HostDialog pushes the outgoing
 * page's back action before switching, and the outgoing page learns which dialog replaces it. The
 * back button first asks the current page whether it may leave, then removes it. It rebuilds the
 * previous page from the popped action, or closes the frame when the stack is empty. On
 * destruction the current page is notified and any disposable back actions are disposed.
 */
using System;
using System.Collections.Generic;
using Mineria.GUI;
using UnityEngine;

namespace ServiceHub.GUI.Dialog
{
    /// <summary>
    /// A dialog over the whole screen with a title bar and a back button, showing one hosted dialog at a
    /// time. A hosted dialog covered by another is kept through its back action; the back button removes the
    /// top one and brings that back, or closes this dialog when none is left.
    /// </summary>
    public sealed class FullScreenDialog : UIDialog, IHostingDialog
    {
        /// <summary>
        /// Height taken off the top of ViewRect for the title bar.
        /// </summary>
        private const float TitleBarHeight = 100f;

        private readonly Stack<IHostedDialogBackAction> backActions = new Stack<IHostedDialogBackAction>();
        private IHostedDialog current;
        private UILabel titleLabel;

        public static FullScreenDialog ShowRed()
        {
            return CreateDialog<FullScreenDialog>(DialogHelper.GetRootObject(), "Dialog/FullScreenRed");
        }

        public static FullScreenDialog ShowBlue()
        {
            return CreateDialog<FullScreenDialog>(DialogHelper.GetRootObject(), "Dialog/FullScreenBlue");
        }

        private void _InitializeDialog()
        {
            _fullScreenEffect = FullScreenEffect.Disabled;
            titleLabel = DialogObject.GetChild<UILabel>("Title");
            UIEventListener.Get(DialogObject.GetChild("Back")).onClick = _OnBack;
        }

        public UIDialog Dialog
        {
            get { return this; }
        }

        public string Title
        {
            get { return titleLabel.text; }
            set { titleLabel.text = value; }
        }

        public Color TitleColor
        {
            set { titleLabel.color = value; }
        }

        public Rect ViewRect
        {
            // The origin is at the screen centre. On a 1920x1080 screen the rect runs from (-960,
            // -540), 1920 wide and 980 high, so it stops 100 below the top edge.
            get { return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height - TitleBarHeight); }
        }

        public void HostDialog(IHostedDialog dialog)
        {
            if (current != null)
            {
                backActions.Push(current.BackAction);
                current.OnRemoved(this, dialog);
            }
            current = dialog;
        }

        private void _OnBack(GameObject sender)
        {
            if (current != null)
            {
                // A false result keeps the page in place and cancels the whole back step.
                if (!current.OnBack(this))
                    return;
                IHostedDialog removed = current;
                current = null;
                removed.OnRemoved(this, null);
                if (backActions.Count > 0)
                {
                    // GoBack receives the page just removed, and the dialog it returns becomes the
                    // current page.
                    current = backActions.Pop().GoBack(this, removed);
                    return;
                }
            }
            CloseDialog();
        }

        protected override void _DestroyDialog()
        {
            if (current != null)
                current.OnRemoved(this, null);
            // Only actions that implement IDisposable are disposed here. The stack itself is left
            // as it is.
            foreach (IHostedDialogBackAction action in backActions)
                if (action is IDisposable disposable)
                    disposable.Dispose();
        }
    }
}
