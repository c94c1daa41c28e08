using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// Shows the prefab named by Prefab as its child, placed by Offset and Scale and, where set, sized by
    /// Width and Height and drawn at Depth. Setting another prefab (or null) replaces the child.
    /// </summary>
    public sealed class UIPrefabLoader : MonoBehaviour
    {
        private string prefab;

        public Vector3 Offset;
        public Vector3 Scale = Vector3.one;
        public int Width;
        public int Height;
        public int Depth;

        public GameObject LoadedObject { get; private set; }

        public string Prefab
        {
            get { return prefab; }
            set
            {
                prefab = value;
                if (LoadedObject != null)
                    Destroy(LoadedObject);
                LoadedObject = null;
                if (string.IsNullOrEmpty(value))
                    return;
                LoadedObject = NGUITools.AddChild(gameObject, Resources.Load(value) as GameObject);
                LoadedObject.transform.localPosition = Offset;
                LoadedObject.transform.localScale = Scale;
                UIWidget widget = LoadedObject.GetComponent<UIWidget>();
                if (widget == null)
                    return;
                if (Width > 0)
                    widget.width = Width;
                if (Height > 0)
                    widget.height = Height;
                widget.depth += Depth;
            }
        }
    }
}
