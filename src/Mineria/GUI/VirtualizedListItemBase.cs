using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// A list cell made from a prefab: setting Data redraws the item, then its button.
    /// </summary>
    public abstract class VirtualizedListItemBase : ListRow
    {
        protected VirtualizedListItemBase(string prefab, GameObject parent) : base(prefab, parent)
        {
        }

        protected override void Show(object value)
        {
            _UpdateItem();
            _UpdateButton();
        }

        protected abstract void _UpdateItem();

        protected abstract void _UpdateButton();
    }
}
