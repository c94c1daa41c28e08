/*
 * Base for a dialog that lists Items in a virtualized view that scrolls vertically.
 * _InitializeDialog makes the panel 720 wide and as tall as the screen, then connects the list
 * view to an observable item collection and a ListItemFactory3. It next calls the subclass's
 * __n9feacd464f7fa25f2cef3240, queues scroll settings through UpdateManager and ends with
 * SetModel, which triggers OnModelChanged. _DestroyDialog releases the list view and the
 * collection before the base teardown runs.
 */
using Mineria.Data;
using Mineria.GUI;
using Mineria.Utils;
using ServiceHub.Model;
using UnityEngine;

public abstract class ItemListDialog : UIDialog
{
    protected VirtualizedListView listView;

    protected ObservableList<Item> items;

    protected bool isReady;

    protected RewardKind model;

    protected abstract void OnModelChanged();

    protected abstract void __n9feacd464f7fa25f2cef3240();

    protected ItemListDialog()
    {
    }

    public RewardKind GetModel()
    {
        return this.model;
    }

    public void SetModel(RewardKind value)
    {
        // The field is stored before the notification, so OnModelChanged already sees the new
        // value through GetModel.
        this.model = value;
        this.OnModelChanged();
    }

    public string GetTitle()
    {
        return DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648912409)).text;
    }

    public void SetTitle(string value)
    {
        DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648912409)).text = value;
    }

    protected void _InitializeDialog(RewardKind model)
    {
        this._backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.BlockedAndTapToDismiss;
        this._fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.Disabled;
        Vector2 vector = ScreenInfo.GetSize();
        UISprite child = DialogObject.GetChild<UISprite>(MessageFactory.LookupString(1648887588));
        child.height = (int)vector.y;
        child.width = 720;
        // Puts the panel's center half its width past the screen's half width: on a screen 1280
        // wide, x = 640 + 360 = 1000.
        DialogObject.transform.localPosition = new Vector3(vector.x / 2f + child.width / 2, 0f, DialogObject.transform.localPosition.z);
        this.items = new ObservableList<Item>();
        UIScrollView child2 = DialogObject.GetChild<UIScrollView>(MessageFactory.LookupString(1648886767));
        this.listView = child2.GetChild<VirtualizedListView>(MessageFactory.LookupString(1648918057));
        this.listView.ScrollView = child2;
        // Places the list's origin 128 units below half the screen height: on a screen 720 high, y
        // = 360 - 128 = 232.
        this.listView.transform.localPosition = new Vector3(0f, vector.y / 2f - 128f, 0f);
        this.listView.Data = this.items;
        this.listView.Factory = new ListItemFactory3();
        this.__n9feacd464f7fa25f2cef3240();
        // Runs later through UpdateManager instead of inline. It lowers the panel's vertical clip
        // softness by 0.1 and limits movement and scale to the vertical axis.
        UpdateManager.BeginInvoke(delegate
        {
            float spacing = this.listView.ScrollView.panel.clipSoftness.y - 0.1f;
            this.listView.ScrollView.panel.clipSoftness = new Vector2(0f, spacing);
            this.listView.ScrollView.movement = UIScrollView.Movement.Vertical;
            this.listView.ScrollView.scale = new Vector3(0f, 1f, 0f);
        });
        // Called last, after the list view, collection and factory exist, so OnModelChanged can
        // work with them.
        this.SetModel(model);
    }

    protected override void _DestroyDialog()
    {
        // Each release takes the field by reference. The list view is released before the items it
        // shows, and the base teardown comes after both.
        PrefabUtils.ReleaseObject<VirtualizedListView>(ref this.listView);
        PrefabUtils.ReleaseObject<ObservableList<Item>>(ref this.items);
        base._DestroyDialog();
    }
}
