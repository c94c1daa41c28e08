// Stand-in for the ELAN local notification plugin: a notification given a fire date is recorded, never shown.
using System;
using System.Collections.Generic;

public sealed class ELANNotification
{
    public static readonly List<ELANNotification> Scheduled = new List<ELANNotification>();

    public int ID;
    public string title;
    public string message;
    public bool useSound;
    public string fullClassName;
    public DateTime fireDate;

    public void setFireDate(DateTime date)
    {
        fireDate = date;
        Scheduled.Add(this);
    }
}
