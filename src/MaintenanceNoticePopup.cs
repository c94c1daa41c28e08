using UnityEngine;

/// <summary>
/// Shows the notice of a continent's maintenance at a place of the UI root, one at a time: the continent
/// and the time left until its maintenance starts. A notice that may be dismissed goes away when tapped.
/// </summary>
public static class MaintenanceNoticePopup
{
    private const string NoticeName = "MaintenanceNotice";

    public static void Show(Continent continent, Vector3 position, bool dismissable)
    {
        GameObject root = DialogHelper.GetRootObject();
        GameObject notice = MineriaExtensions.GetChild(root, NoticeName);
        PrefabUtils.ReleaseObject(ref notice);
        notice = PrefabUtils.AddPrefabChild("Dialog/" + NoticeName, root);
        notice.name = NoticeName;
        notice.transform.localPosition = position;
        MaintenanceInfo maintenance = GiftTable.FindMaintenance(continent.Code);
        MineriaExtensions.GetChild<UILabel>(notice, "Continent").text = continent.Code;
        MineriaExtensions.GetChild<UILabel>(notice, "Time").text = maintenance == null ? string.Empty : TimeFormatter.Format(maintenance.StartTime - ServerClock.GetTime());
        if (dismissable)
        {
            MineriaExtensions.GetEventListener(notice).onClick = tapped => PrefabUtils.ReleaseObject(ref tapped);
        }
    }
}
