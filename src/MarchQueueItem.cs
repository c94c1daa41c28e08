using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// A row of the march queue: the army and the time left on its way, counting down.
/// </summary>
public sealed class MarchQueueItem : UIControl, IUpdatable
{
    private Army _army;

    public MarchQueueItem(GameObject parent) : base("MarchQueueItem", parent)
    {
        UIObject.GetEventListener("Recall").onClick = OnRecall;
        Mineria.Utils.UpdateManager.RegisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.SECONDS);
    }

    /// <summary>The time left counts down.</summary>
    public void OnUpdate()
    {
        if (_army != null)
            SetArmy(_army);
    }

    protected override void _DisposeInternal()
    {
        Mineria.Utils.UpdateManager.UnregisterCallback(this, Mineria.Utils.UpdateManager.UpdateGroup.SECONDS);
        base._DisposeInternal();
    }

    /// <summary>Turns the army home (the recall command); the report takes the army as the server sends it back.</summary>
    private void OnRecall(GameObject button)
    {
        SlotInfo city = PlayerState.Current.MainCity;
        new Request514Handler().Send(new BattleRequestPayload { SourceArmyId = _army.ArmyID, ContinentCode = city.ContinentID, TargetX = city.X, TargetY = city.Y }).SetCallback((reply, connection) =>
        {
            if (BaseResponse.SUCCESS(reply) && reply.Army != null)
                PlayerState.Current.Report.PutArmy(reply.Army);
        });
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
