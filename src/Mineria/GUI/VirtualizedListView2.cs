using System;
using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// A grid on screen: one cell from Factory per item of Data, BadgeSize apart plus BadgeMargin, as
    /// many to a row as ViewSize holds (one when no BadgeSize is set: a list of the cells' own heights).
    /// The cells are kept and given their new item whenever Data or its content changes.
    /// </summary>
    public sealed class VirtualizedListView2 : VirtualizedViewBase<IVirtualizedListItem2>
    {
        private IVirtualizedItemFactory2 factory;
        private Vector2 viewSize;

        public Vector2 BadgeSize { get; set; }

        public Vector2 BadgeMargin { get; set; }

        public Vector2 ViewSize
        {
            get { return viewSize; }
            set
            {
                viewSize = value;
                if (Panel != null)
                    Panel.baseClipRegion = new Vector4(0f, 0f, value.x, value.y);
                UpdateView();
            }
        }

        public IVirtualizedItemFactory2 Factory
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

        protected override IVirtualizedListItem2 CreateRow()
        {
            return factory.Create(gameObject);
        }

        protected override void Place(object[] items)
        {
            Vector2 step = BadgeSize + BadgeMargin;
            int columns = step.x > 0f ? Math.Max(1, (int)((viewSize.x + BadgeMargin.x) / step.x)) : 1;
            float top = 0f;
            for (int i = 0; i < items.Length; i++)
            {
                IVirtualizedListItem2 cell = rows[i];
                cell.Data = items[i];
                if (step.y > 0f)
                    cell.Item.transform.localPosition = new Vector3(i % columns * step.x + BadgeSize.x / 2f, -(i / columns) * step.y - BadgeSize.y / 2f, 0f);
                else
                {
                    cell.Item.transform.localPosition = new Vector3(0f, top - cell.Item.height / 2f, 0f);
                    top -= cell.Item.height;
                }
            }
        }
    }
}
