// Stand-in for the DarkTonic MasterAudio sound plugin: its components play nothing.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>Plays a sound when its button is clicked: here nothing.</summary>
    public sealed class ButtonClicker : MonoBehaviour
    {
    }
}
