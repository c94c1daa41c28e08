using Mineria.Data;
using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// A part of a screen: an instance of its prefab under the parent given; Dispose destroys it.
    /// </summary>
    public class UIControl : DisposableObject
    {
        protected GameObject _gameObject;

        public UIControl(string prefab, GameObject parent)
        {
            _gameObject = PrefabUtils.AddPrefabChild(prefab, parent);
        }

        public GameObject UIObject
        {
            get { return _gameObject; }
        }

        protected override void _DisposeInternal()
        {
            Object.Destroy(_gameObject);
        }
    }
}
