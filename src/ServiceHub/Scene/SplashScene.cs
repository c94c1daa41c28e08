using System;
using Mineria.GUI;
using UnityEngine;

namespace ServiceHub.Scene
{
    /// <summary>
    /// The first scene: the splash screen, with the language buttons.
    /// </summary>
    public sealed class SplashScene : GameScene
    {
        private GameObject view;
        private LanguageSelector languageSelector;

        /// <summary>
        /// Starts the game over from this scene.
        /// </summary>
        public static void Restart()
        {
            SceneManager.Load(new SplashScene());
        }

        public static Action GetRebootAction()
        {
            return Restart;
        }

        public static void pon()
        {
            Restart();
        }

        public static void poo()
        {
            Restart();
        }

        protected internal override void _Load()
        {
            IsLoadingVisible = true;
            view = PrefabUtils.AddPrefabChild("Scene/Splash", DialogHelper.GetRootObject());
            languageSelector = new LanguageSelector(view);
        }

        protected override void _DisposeInternal()
        {
            languageSelector.Dispose();
            UnityEngine.Object.Destroy(view);
        }
    }
}
