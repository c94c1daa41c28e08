namespace Mineria.GUI
{
    /// <summary>
    /// Holds the scene shown; loading another closes the dialogs and disposes the scene before.
    /// </summary>
    public static class SceneManager
    {
        public static GameScene CurrentScene { get; private set; }

        public static void Load(GameScene scene)
        {
            UIDialog.CloseAll();
            if (CurrentScene != null)
                CurrentScene.Dispose();
            CurrentScene = scene;
            scene._Load();
        }
    }
}
