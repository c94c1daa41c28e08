using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A hosted dialog of a grid of badges (grid) filling the host's view under the host's title (SetTitle); the
/// derived class fills the grid in InitializeView from the arguments it was opened with. With tapToDismiss a tap
/// beside the badges closes the dialog; with hideHeader its header is hidden.
/// </summary>
public abstract class BadgeGridDialog : UIDialog, IHostedDialog
{
    protected VirtualizedListView2 grid;
    protected bool tapToDismiss;
    protected bool hideHeader;

    public abstract IHostedDialogBackAction BackAction { get; }

    public UIDialog Dialog
    {
        get { return this; }
    }

    public bool OnBack(IHostingDialog host)
    {
        return true;
    }

    public void OnRemoved(IHostingDialog host, IHostedDialog next)
    {
        Dispose();
    }

    protected abstract void InitializeView(GameObject prefab, object args);

    protected void SetTitle(string title)
    {
        _host.Title = title;
    }

    private void _InitializeDialog(object args)
    {
        grid = DialogObject.GetChild<VirtualizedListView2>("Grid");
        grid.ViewSize = new Vector2(_host.ViewRect.width, _host.ViewRect.height);
        InitializeView(DialogObject, args);
        _backgroundMode = tapToDismiss ? BackgroundMode.BlockedAndTapToDismiss : BackgroundMode.Touchable;
        DialogObject.GetChild("Header").SetActive(!hideHeader);
    }

    protected override void _DestroyDialog()
    {
        PrefabUtils.ReleaseObject(ref grid);
    }
}
