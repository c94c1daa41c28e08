using Mineria.Data;
using UnityEngine;

namespace ServiceHub.View
{
    /// <summary>
    /// The ring drawn under a selected unit.
    /// </summary>
    public sealed class SelectionRingHost : DisposableObject
    {
        private GameObject view;

        public SelectionRingHost(Transform parent)
        {
            view = PrefabUtils.LoadInstance("Battle/SelectionRing");
            // Setting transform.parent keeps the world position, so the local position is reset
            // afterwards to center the ring on the parent.
            view.transform.parent = parent;
            view.transform.localPosition = Vector3.zero;
        }

        public GameObject GetView()
        {
            return view;
        }

        protected override void _DisposeInternal()
        {
            PrefabUtils.ReleaseObject(ref view);
        }
    }
}
