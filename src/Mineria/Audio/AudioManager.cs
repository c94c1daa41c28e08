namespace Mineria.Audio
{
    /// <summary>
    /// The game's sounds, by name. Sounds are names only here (see the README), so none is played.
    /// </summary>
    public static class AudioManager
    {
        public static void PlaySound(string name)
        {
        }
    }
}
