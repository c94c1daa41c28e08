using System.Collections.Generic;
using Mineria.GUI;
using Mineria.Utils;
using UnityEngine;

namespace ServiceHub.Scene
{
    /// <summary>
    /// The scene that plays a battle report's battle: its units on the field, each shown by an
    /// ArmyView2, the engine stepped a tick a frame until a side has none left or the time is up;
    /// then the report's result opens, and closing it goes back to the main scene.
    /// </summary>
    public sealed class BattleScene : GameScene, IUpdatable, IPlacementProvider
    {
        private const long TimeLimit = 600000;
        private readonly BattleContext battle;
        private readonly string lordId;
        private readonly List<ArmyView2> units = new List<ArmyView2>();
        private GameObject view;
        private bool ended;

        public BattleScene(BattleContext battle, string lordId)
        {
            this.battle = battle;
            this.lordId = lordId;
        }

        protected internal override void _Load()
        {
            view = PrefabUtils.AddPrefabChild("Scene/Battle", DialogHelper.GetRootObject());
            battle.Deploy();
            for (int side = 1; side <= 2; side++)
                foreach (IUnitRecord unit in battle.Engine.GetUnits(side).Values)
                    units.Add(new ArmyView2((IBattleUnit)unit, view.transform, this, Vector3.zero, side == 2));
            UpdateManager.RegisterCallback(this, UpdateManager.UpdateGroup.Default);
        }

        public void OnUpdate()
        {
            if (ended)
                return;
            battle.Engine.Step();
            foreach (ArmyView2 unit in units)
                if (!unit.IsDisposed && unit.GetArmyUnit().AliveUnitAmount == 0)
                    unit.Dispose();
            if (battle.IsFighting(TimeLimit))
                return;
            ended = true;
            ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowRed();
            BattleResultDialog.ShowBattleResultIn(host, battle.hzm, battle, lordId);
            host.OnDialogClosed += dialog => UpdateManager.BeginInvoke(() => SceneManager.Load(new MainScene()));
        }

        public IPlacement FindPlacement(int index)
        {
            return units[index];
        }

        protected override void _DisposeInternal()
        {
            UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.Default);
            foreach (ArmyView2 unit in units)
                unit.Dispose();
            Object.Destroy(view);
        }
    }
}
