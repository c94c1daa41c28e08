using Mineria.GUI;
using ServiceHub.Model.Journey;

/// <summary>
/// A light-dismiss menu of the actions on a map target, each shown while it is available; a dialog an
/// action opens is its secondary dialog and closes with it.
/// </summary>
public sealed class MapActionDialog : UIDialog
{
    private MapEntity target;
    private UIDialog secondaryDialog;

    public MapEntity Target
    {
        get { return target; }
    }

    public UIDialog SecondaryDialog
    {
        set
        {
            if (secondaryDialog != null)
                secondaryDialog.CloseDialog();
            secondaryDialog = value;
        }
    }

    public static MapActionDialog Show(MapEntity target, int lightDismissLayer)
    {
        return CreateDialog<MapActionDialog>(DialogHelper.GetRootObject(), "Dialog/MapAction", target, lightDismissLayer);
    }

    private void _InitializeDialog(MapEntity target, int lightDismissLayer)
    {
        _backgroundMode = BackgroundMode.LightDismiss;
        _lightDismissLayer = lightDismissLayer;
        _fullScreenEffect = FullScreenEffect.Disabled;
        this.target = target;
        new ItemApplyDialog(DialogObject, this).Refresh();
    }

    protected override void _DestroyDialog()
    {
        if (secondaryDialog != null)
            secondaryDialog.CloseDialog();
    }
}
