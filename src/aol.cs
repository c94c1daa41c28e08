using Mineria.GUI;
using UnityEngine;

/// <summary>
/// A hosted dialog of a grid of badges (iwe) filling the host's view under the host's title (iwf); the
/// derived class fills the grid in InitializeView from the arguments it was opened with. With iwd a tap
/// beside the badges closes the dialog; with iwc its header is hidden.
/// </summary>
public abstract class aol : UIDialog, IHostedDialog
{
    protected VirtualizedListView2 iwe;
    protected bool iwd;
    protected bool iwc;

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

    protected void iwf(string title)
    {
        _host.Title = title;
    }

    private void _InitializeDialog(object args)
    {
        iwe = DialogObject.GetChild<VirtualizedListView2>("Grid");
        iwe.ViewSize = new Vector2(_host.ViewRect.width, _host.ViewRect.height);
        InitializeView(DialogObject, args);
        _backgroundMode = iwd ? BackgroundMode.BlockedAndTapToDismiss : BackgroundMode.Touchable;
        DialogObject.GetChild("Header").SetActive(!iwc);
    }

    protected override void _DestroyDialog()
    {
        PrefabUtils.ReleaseObject(ref iwe);
    }
}
