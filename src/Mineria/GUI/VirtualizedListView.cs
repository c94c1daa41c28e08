using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// A list on screen: one row from Factory per item of Data, stacked top down under this object. The rows
    /// are kept and given their new item, index and total whenever Data or its content changes.
    /// </summary>
    public sealed class VirtualizedListView : VirtualizedViewBase<IVirtualizedListItem>
    {
        private IVirtualizedItemFactory factory;

        /// <summary>
        /// The size of the visible part: the panel clips the rows to it.
        /// </summary>
        public Vector2 ViewSize
        {
            set
            {
                if (Panel != null)
                    Panel.baseClipRegion = new Vector4(0f, 0f, value.x, value.y);
            }
        }

        public IVirtualizedItemFactory Factory
        {
            get { return factory; }
            set
            {
                Reset();
                factory = value;
                UpdateView();
            }
        }

        protected override bool HasFactory
        {
            get { return factory != null; }
        }

        protected override IVirtualizedListItem CreateRow()
        {
            return factory.Create(gameObject);
        }

        protected override void Place(object[] items)
        {
            float top = 0f;
            for (int i = 0; i < items.Length; i++)
            {
                IVirtualizedListItem row = rows[i];
                row.Index = i;
                row.Total = items.Length;
                row.Data = items[i];
                row.Item.transform.localPosition = new Vector3(0f, top - row.Item.height / 2f, 0f);
                top -= row.Item.height;
            }
        }
    }
}
