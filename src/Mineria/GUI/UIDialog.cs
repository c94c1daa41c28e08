using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Mineria.Data;
using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// A dialog: an instance of its prefab under a parent (the UI root, or a hosting dialog), set up by the
    /// derived class's _InitializeDialog with the arguments given to CreateDialog. Open dialogs are listed,
    /// newest last; Dispose (or CloseDialog) removes one and destroys its objects.
    /// </summary>
    public class UIDialog : DisposableObject
    {
        /// <summary>
        /// What lies behind the dialog: nothing (Touchable), a blocker, a blocker that closes the dialog when
        /// tapped, or one that closes every light-dismiss dialog of this layer and above.
        /// </summary>
        public enum BackgroundMode { Touchable, Blocked, BlockedAndTapToDismiss, LightDismiss }

        public enum FullScreenEffect { Disabled, Blur, BottomHalf }

        public enum AnimationType { None, Expand }

        public enum DefaultPosition { Center, Upper }

        public delegate void OnDialogClosedHandler(UIDialog dialog);

        private static readonly List<UIDialog> openDialogs = new List<UIDialog>();
        private static int nextDepth = 10;

        protected BackgroundMode _backgroundMode = BackgroundMode.Blocked;
        // How the screen behind is drawn and how the dialog appears: kept, as nothing is drawn here.
        protected FullScreenEffect _fullScreenEffect = FullScreenEffect.Blur;
        protected AnimationType _animation = AnimationType.None;
        protected DefaultPosition _position = DefaultPosition.Center;
        protected int _lightDismissLayer;
        protected IHostingDialog _host;
        private GameObject _page;

        public event OnDialogClosedHandler OnDialogClosed;

        public GameObject DialogObject { get; private set; }

        public IHostingDialog Host
        {
            get { return _host; }
        }

        public int LightDismissLayer
        {
            get { return _lightDismissLayer; }
        }

        public static T CreateDialog<T>(GameObject parent, string prefab, params object[] args) where T : UIDialog
        {
            return _Create<T>(parent, null, prefab, args);
        }

        /// <summary>
        /// Makes the dialog inside the host's dialog; the caller then gives it to host.HostDialog.
        /// </summary>
        public static T CreateDialog<T>(IHostingDialog host, string prefab, params object[] args) where T : UIDialog
        {
            return _Create<T>(host.Dialog.DialogObject, host, prefab, args);
        }

        private static T _Create<T>(GameObject parent, IHostingDialog host, string prefab, object[] args) where T : UIDialog
        {
            T dialog = (T)Activator.CreateInstance(typeof(T), true);
            dialog._host = host;
            dialog.DialogObject = PrefabUtils.AddPrefabChild(prefab, parent);
            openDialogs.Add(dialog);
            dialog._Initialize(args ?? new object[] { null });
            dialog._Show();
            return dialog;
        }

        // Calls the _InitializeDialog (of this class or a base) whose parameters take the arguments.
        private void _Initialize(object[] args)
        {
            for (Type type = GetType(); type != typeof(UIDialog); type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == "_InitializeDialog" && _Accepts(m.GetParameters(), args));
                if (method == null)
                    continue;
                try
                {
                    method.Invoke(this, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
            if (args.Length > 0 && !(args.Length == 1 && args[0] == null))
                throw new MissingMethodException(GetType().Name, "_InitializeDialog");
        }

        private static bool _Accepts(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
                return false;
            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (args[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(args[i]))
                    return false;
            }
            return true;
        }

        // Applies what _InitializeDialog chose: depth above the dialogs before it, place and background.
        private void _Show()
        {
            UIPanel panel = DialogObject.GetComponent<UIPanel>();
            if (panel != null)
                panel.depth = nextDepth += 10;
            if (_position == DefaultPosition.Upper)
                DialogObject.transform.localPosition += new Vector3(0f, Screen.height / 4f, 0f);
            if (_backgroundMode == BackgroundMode.Touchable)
                return;
            GameObject blocker = new GameObject("Blocker", typeof(UIWidget));
            blocker.transform.SetParent(DialogObject.transform, false);
            UIWidget widget = blocker.GetComponent<UIWidget>();
            widget.width = Screen.width;
            widget.height = Screen.height;
            widget.depth = -1;
            if (_backgroundMode != BackgroundMode.Blocked)
                UIEventListener.Get(blocker).onClick = _OnBackgroundClicked;
        }

        private void _OnBackgroundClicked(GameObject sender)
        {
            if (_backgroundMode == BackgroundMode.BlockedAndTapToDismiss)
                CloseDialog();
            else
                _CloseLightDismissDialogs(_lightDismissLayer);
        }

        public static UIDialog GetFirstDialogOfType(Type type)
        {
            return openDialogs.FirstOrDefault(type.IsInstanceOfType);
        }

        public static void ClearLightDismissDialogs()
        {
            _CloseLightDismissDialogs(int.MinValue);
        }

        private static void _CloseLightDismissDialogs(int layer)
        {
            foreach (UIDialog dialog in openDialogs.ToArray())
                if (dialog._backgroundMode == BackgroundMode.LightDismiss && dialog._lightDismissLayer >= layer)
                    dialog.CloseDialog();
        }

        internal static void CloseAll()
        {
            foreach (UIDialog dialog in openDialogs.ToArray())
                dialog.CloseDialog();
        }

        public void CloseDialog()
        {
            if (IsDisposed)
                return;
            _BeforeCloseDialog();
            Dispose();
        }

        /// <summary>
        /// Shows the dialog's child page of that name in place of the page selected before.
        /// </summary>
        public void SelectPage(string name)
        {
            if (_page != null)
                _page.SetActive(false);
            _page = DialogObject.GetChild(name);
            _page.SetActive(true);
        }

        /// <summary>
        /// Puts the panels of an object shown over this dialog just above the dialog's own panel.
        /// </summary>
        public void AdjustPanelDepth(GameObject child)
        {
            DepthSorter.UpdateDepths(child);
        }

        protected virtual void _BeforeCloseDialog()
        {
        }

        protected virtual void _DestroyDialog()
        {
        }

        protected override void _DisposeInternal()
        {
            openDialogs.Remove(this);
            _DestroyDialog();
            UnityEngine.Object.Destroy(DialogObject);
            if (OnDialogClosed != null)
                OnDialogClosed(this);
        }
    }
}
