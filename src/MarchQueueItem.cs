using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A row of the march queue: the army and the time left on its way.
/// </summary>
public sealed class MarchQueueItem : UIControl
{
    private Army _army;

    public MarchQueueItem(GameObject parent) : base("MarchQueueItem", parent)
    {
    }

    public Army GetArmy()
    {
        return _army;
    }

    public void SetArmy(Army army)
    {
        _army = army;
        UIObject.GetChild<UILabel>("Label").text = army.ArmyID + " " + TimeFormatter.Format(army.RemainingTime);
    }

    public void SetClickHandler(Callback<MarchQueueItem> handler)
    {
        UIObject.GetEventListener().onClick = row => handler(this);
    }
}
