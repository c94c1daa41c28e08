using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// A list cell made from a prefab: setting Data redraws the item, then its button.
    /// </summary>
    public abstract class VirtualizedListItemBase : UIControl, IVirtualizedListItem2
    {
        private object data;

        protected VirtualizedListItemBase(string prefab, GameObject parent) : base(prefab, parent)
        {
        }

        public UIWidget Item
        {
            get { return UIObject.GetComponent<UIWidget>(); }
        }

        public object Data
        {
            get { return data; }
            set
            {
                data = value;
                _UpdateItem();
                _UpdateButton();
            }
        }

        protected abstract void _UpdateItem();

        protected abstract void _UpdateButton();
    }
}
