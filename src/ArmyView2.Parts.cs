using Mineria.Utils;
using ServiceHub.View;
using UnityEngine;

public sealed partial class ArmyView2
{
    private sealed partial class UpdateCallbackScope
    {
        /// <summary>
        /// The unit fired: it turns to its target, and the shot's effect shows where it lands when it
        /// arrives.
        /// </summary>
        internal void Run()
        {
            if (owner.IsDisposed || changeInfo.Target == null)
                return;
            Vector2 target = (Vector2)changeInfo.Target.Position;
            owner.OrientateToTarget(target);
            Transform parent = owner._upwardView.transform.parent;
            UpdateManager.BeginInvoke(() => ExplosionView.NotifyExplosion(CoordinateHelper.ToIso(target), EventSchedule.Current.GetEffectName(changeInfo.AttackInfo.AttackType), AmmoEmitter.AmmoPool, parent), Mathf.Max(0f, changeInfo.ArrivalTime - ServerClock.GetSecondsSinceStart()));
        }
    }
}
