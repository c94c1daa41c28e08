using Mineria.GUI;
using UnityEngine;

namespace ServiceHub.Scene
{
    /// <summary>
    /// The scene that shows a battle: for now its empty view.
    /// </summary>
    public sealed class BattleScene : GameScene
    {
        private GameObject view;

        protected internal override void _Load()
        {
            view = PrefabUtils.AddPrefabChild("Scene/Battle", DialogHelper.GetRootObject());
        }

        protected override void _DisposeInternal()
        {
            Object.Destroy(view);
        }
    }
}
