using Mineria.Data;

namespace Mineria.GUI
{
    /// <summary>
    /// A scene of the game: SceneManager.Load shows it (_Load) and disposes it when the next one comes.
    /// </summary>
    public abstract class GameScene : DisposableObject
    {
        /// <summary>
        /// True while the scene shows its loading screen.
        /// </summary>
        public bool IsLoadingVisible { get; protected set; }

        protected internal abstract void _Load();
    }
}
