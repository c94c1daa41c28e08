using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// A list row or grid cell made from a prefab: setting Data keeps the item and shows it (Show).
    /// </summary>
    public abstract class ListRow : UIControl, IVirtualizedListItem, IVirtualizedListItem2
    {
        private object data;

        protected ListRow(string prefab, GameObject container) : base(prefab, container)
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
                Show(value);
            }
        }

        public int Index { get; set; }

        public int Total { get; set; }

        protected abstract void Show(object value);
    }
}
