using System;
using Mineria.GUI;
using Mineria.Utils;
using UnityEngine;

namespace ServiceHub.Scene
{
    /// <summary>
    /// The first scene: shows the login's progress while LoginManager runs, and the language buttons; then
    /// goes to the main scene.
    /// </summary>
    public sealed class SplashScene : GameScene
    {
        private GameObject view;
        private LanguageSelector languageSelector;
        private LoginManager login;

        /// <summary>
        /// Starts the game over from this scene (and a new login).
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
            login = new LoginManager();
            login.AddProgressHandler(_OnProgress);
            login.AddSessionHandler(_OnSession);
            // A device that made an account (the flag OnAccountCreated sets) resumes it; a new one makes one.
            login.BeginLogin(PlayerPrefs.GetInt(MessageFactory.LookupString(1648918280), 0) == 0);
        }

        // The login reports the part of the way it has reached and the end of its current step.
        private void _OnProgress(float reached, float stepEnd)
        {
            view.GetChild<UISlider>("Progress").value = reached;
        }

        // Whether an existing player logged in or a new one entered, the game goes on in the main scene.
        private void _OnSession(bool existingPlayer)
        {
            UpdateManager.BeginInvoke(() => SceneManager.Load(new MainScene()));
        }

        protected override void _DisposeInternal()
        {
            login.Dispose();
            languageSelector.Dispose();
            UnityEngine.Object.Destroy(view);
        }
    }
}
