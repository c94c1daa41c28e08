/*
 * Keeps a named panel under the dialog root in step with a change's enabled flag, deferring work
 * to UpdateManager. Most IChangeNotifier members return null or do nothing. Notify wraps the
 * change in a PanelCallbackState and queues its Apply through BeginInvoke. SyncPanelState creates
 * the panel from a prefab when it is enabled and absent, and releases it when it is disabled and
 * present.
 */
using System;
using UnityEngine;
using Mineria.Utils;

public sealed partial class PanelSyncHandler : IChangeNotifier
{
    public PanelSyncHandler() { }

    public int GetPriority()
    {
        return -3;
    }

    public string GetName()
    {
        return GetType().Name;
    }

    public object GetValue()
    {
        return null;
    }

    public object GetDefaultValue()
    {
        return null;
    }

    public void SetValue(object value)
    {
    }

    public Type GetValueType()
    {
        return null;
    }

    public Type GetDefaultType()
    {
        return null;
    }

    public bool IsReadOnly()
    {
        return false;
    }

    public void Notify(PropertyChange change)
    {
        var state = new PanelCallbackState { panelState = change };
        UpdateManager.BeginInvoke(new Action(state.Apply));
    }

    public static void SyncPanelState(PropertyChange change)
    {
        // Does nothing when no dialog root exists.
        if (DialogHelper.GetRootObject())
        {
            // A fixed prefix plus the change name, so each change name maps to one panel that
            // GetChild can find again.
            string panelName = MessageFactory.LookupString(1648968856) + change.GetName();
            GameObject panel = MineriaExtensions.GetChild(DialogHelper.GetRootObject(), panelName);
            if (panel == null && change.IsEnabled())
            {
                panel = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648968885), DialogHelper.GetRootObject());
                panel.name = panelName;
                panel.GetComponent<UIPanel>().depth = 4999;
            }
            else if (panel != null && !change.IsEnabled())
            {
                PrefabUtils.ReleaseObject(ref panel);
            }
        }
    }

    private sealed partial class PanelCallbackState
    {
        internal PropertyChange panelState;

        public PanelCallbackState() { }
    }
}
