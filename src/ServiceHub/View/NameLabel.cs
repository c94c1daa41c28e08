using Mineria.Data;
using UnityEngine;

namespace ServiceHub.View
{
    /// <summary>
    /// The label over a unit: a text, an icon chosen by index, or a guild's coat of arms in its place,
    /// in the owner's colour.
    /// </summary>
    public sealed class NameLabel : DisposableObject
    {
        private GameObject view;
        private string key;

        public NameLabel(string prefab, Transform parent)
        {
            view = PrefabUtils.LoadInstance(prefab);
            view.transform.parent = parent;
        }

        public GameObject GetView()
        {
            return view;
        }

        public string GetKey()
        {
            return key;
        }

        /// <summary>The label's text size.</summary>
        public void SetProgress(float size)
        {
            view.GetChild<UILabel>("Label").fontSize = (int)size;
        }

        public void SetProgress(string text)
        {
            key = text;
            view.GetChild<UILabel>("Label").text = text;
        }

        public void SetProgress(CoatOfArms coa)
        {
            new EmblemPreview(view.GetChild("Emblem")).Show(coa);
        }

        public UISpriteArray GetSpriteView()
        {
            GameObject icon = view.GetChild("Icon");
            return icon.GetComponent<UISpriteArray>() ?? icon.AddComponent<UISpriteArray>();
        }

        public void SetColor(Color color)
        {
            view.GetChild<UILabel>("Label").color = color;
        }

        protected override void _DisposeInternal()
        {
            PrefabUtils.ReleaseObject(ref view);
        }
    }
}
