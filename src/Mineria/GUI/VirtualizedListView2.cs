using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mineria.Data;
using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// A grid on screen: one cell from Factory per item of Data, BadgeSize apart plus BadgeMargin, as
    /// many to a row as ViewSize holds (one when no BadgeSize is set: a list of the cells' own heights).
    /// The cells are kept and given their new item whenever Data or its content changes.
    /// </summary>
    public sealed class VirtualizedListView2 : MonoBehaviour, IDisposable
    {
        private readonly List<IVirtualizedListItem2> cells = new List<IVirtualizedListItem2>();
        private IVirtualizedItemFactory2 factory;
        private IEnumerable data;
        private Vector2 viewSize;

        public UIScrollView ScrollView { get; set; }

        public UIPanel Panel { get; set; }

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

        public IEnumerable Data
        {
            get { return data; }
            set
            {
                if (data is INotifyCollectionChanged old)
                    old.CollectionChanged -= _OnCollectionChanged;
                data = value;
                if (data is INotifyCollectionChanged changing)
                    changing.CollectionChanged += _OnCollectionChanged;
                UpdateView();
            }
        }

        public void Reset()
        {
            foreach (IVirtualizedListItem2 cell in cells)
                cell.Dispose();
            cells.Clear();
            if (ScrollView != null)
                ScrollView.ResetPosition();
        }

        private void _OnCollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// Gives each cell its item and places it.
        /// </summary>
        public void UpdateView()
        {
            if (factory == null)
                return;
            object[] items = data == null ? new object[0] : data.Cast<object>().ToArray();
            while (cells.Count > items.Length)
            {
                cells[cells.Count - 1].Dispose();
                cells.RemoveAt(cells.Count - 1);
            }
            while (cells.Count < items.Length)
                cells.Add(factory.Create(gameObject));
            Vector2 step = BadgeSize + BadgeMargin;
            int columns = step.x > 0f ? Math.Max(1, (int)((viewSize.x + BadgeMargin.x) / step.x)) : 1;
            float top = 0f;
            for (int i = 0; i < items.Length; i++)
            {
                IVirtualizedListItem2 cell = cells[i];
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

        public void Dispose()
        {
            Data = null;
            Reset();
        }

        private void OnDestroy()
        {
            Dispose();
        }
    }
}
