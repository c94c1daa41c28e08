using System.Collections.Generic;
using UnityEngine;

namespace ServiceHub.View
{
    /// <summary>
    /// Marks a unit's body as one that fires shots; AmmoPool keeps the spent effect objects for reuse.
    /// </summary>
    public sealed class AmmoEmitter : MonoBehaviour
    {
        public static readonly List<GameObject> AmmoPool = new List<GameObject>();
    }
}
