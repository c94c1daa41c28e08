using Mineria.GUI;
using UnityEngine;

namespace ServiceHub.Scene
{
    /// <summary>
    /// The scene of the game once logged in: its HUD, with the player's name.
    /// </summary>
    public sealed class MainScene : GameScene
    {
        private GameObject hud;

        protected internal override void _Load()
        {
            hud = PrefabUtils.AddPrefabChild("Scene/MainHUD", DialogHelper.GetRootObject());
            hud.GetChild<UILabel>("PlayerName").text = PlayerState.Current.Name;
        }

        protected override void _DisposeInternal()
        {
            Object.Destroy(hud);
        }
    }
}
