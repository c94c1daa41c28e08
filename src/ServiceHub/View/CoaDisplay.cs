using UnityEngine;

namespace ServiceHub.View
{
    /// <summary>
    /// A guild's coat of arms shown on a unit's marker.
    /// </summary>
    public sealed class CoaDisplay
    {
        private readonly GameObject view;

        public CoaDisplay(Transform parent)
        {
            view = PrefabUtils.LoadInstance("Battle/CoatOfArms");
            view.transform.parent = parent;
            view.transform.localPosition = Vector3.zero;
        }

        public GameObject GetView()
        {
            return view;
        }

        public void SetCoa(CoatOfArms coa)
        {
            new EmblemPreview(view).Show(coa);
        }
    }
}
