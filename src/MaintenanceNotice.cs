/// <summary>
/// Drives an on-screen maintenance countdown from a low-priority update callback. The constructor
/// wires a shared click handler, registers the callback and registers the container with the
/// safe-area manager under the type's full name. _DisposeInternal undoes both registrations. Each
/// update hides the notice unless a nearby maintenance entry is found, and once maintenance has
/// started it stops updating and shows a message box.
/// </summary>
public sealed class MaintenanceNotice : Mineria.Data.DisposableObject, IUpdatable
{
    private UnityEngine.GameObject noticeObject;

    /// <summary>
    /// Created on first construction and shared by every instance.
    /// </summary>
    private static UIEventListener.VoidDelegate clickHandler;
    public MaintenanceNotice(UnityEngine.GameObject container) {
        noticeObject = container;

        UIEventListener listener = MineriaExtensions.GetEventListener(container);
        if (MaintenanceNotice.clickHandler == null)
            MaintenanceNotice.clickHandler = new UIEventListener.VoidDelegate(MaintenanceNotice.OnClicked);
        listener.onClick = MaintenanceNotice.clickHandler;
        Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Low);
        Mineria.GUI.SafeAreaManager.RegisterObject(container, base.GetType().FullName, Mineria.GUI.SafeAreaManager.SafeAreaEdge.Right);
    }

    protected override void _DisposeInternal() {
        Mineria.GUI.SafeAreaManager.UnregisterObjects(base.GetType().FullName);
        Mineria.Utils.UpdateManager.UnregisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Low);
    }

    public void OnUpdate() {
        // The callback is unregistered before the box is shown, so the message appears once rather
        // than on every update.
        if (PlayerState.Current.ContinentUnderMaintenance != null) {
            Mineria.Utils.UpdateManager.UnregisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.Low);
            MessageBox.Show(Localization.Get(MessageFactory.LookupString(1648937947)), Localization.Get(MessageFactory.LookupString(1648937976)), false, false);
        } else if (PlayerState.Current.ContinentNearMaintenance != null) {
            MaintenanceInfo maintenance = GiftTable.FindMaintenance(PlayerState.Current.ContinentNearMaintenance.Code);
            if (maintenance != null) {
                noticeObject.SetActive(true);
                // The label shows the time left until the maintenance start, measured by the
                // server clock.
                MineriaExtensions.GetChild<UILabel>(noticeObject, MessageFactory.LookupString(1648912465)).text = TimeFormatter.Format(maintenance.StartTime - ServerClock.GetTime());
            } else
                noticeObject.SetActive(false);
        } else
            noticeObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing when no maintenance is near. The popup sits 200 units under half the screen
    /// height, which is y = 160 on a 720-high screen.
    /// </summary>
    private static void OnClicked(UnityEngine.GameObject sender) {
        if (PlayerState.Current.ContinentNearMaintenance != null)
            MaintenanceNoticePopup.Show(PlayerState.Current.ContinentNearMaintenance, new UnityEngine.Vector3(0.0f, ScreenInfo.GetSize().y / 2f - 200f, 0.0f), true);
    }
}
