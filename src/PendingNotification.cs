/*
 * Holds data for a scheduled local notification and converts it to an ELANNotification. The
 * conversion reads only sourceId, body, fireDate and soundName, and it uses a fixed localized
 * title.
 */
using UnityEngine;

public sealed class PendingNotification
{
    public string sourceId;
    public string title;
    public string body;
    public string subtitle;
    public int badgeCount;
    public System.DateTime fireDate;
    public bool useSound;
    public string soundName;
    public string category;
    public PendingNotification()
    {
    }

    public ELANNotification ToNotification()
    {
        ELANNotification a = new ELANNotification();
        // Equal sourceId strings give the same hash, so they map to the same notification ID.
        a.ID = System.Math.Abs(this.sourceId.GetHashCode());
        a.title = Localization.Get(MessageFactory.LookupString(1648913153));
        a.message = this.body;
        a.setFireDate(this.fireDate);
        a.useSound = !string.IsNullOrEmpty(this.soundName);
        a.fullClassName = MessageFactory.LookupString(1648913210);
        return a;
    }
}
