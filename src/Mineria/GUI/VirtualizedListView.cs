using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mineria.Data;
using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// A list on screen: one row from Factory per item of Data, stacked top down under this object. The rows
    /// are kept and given their new item, index and total whenever Data or its content changes.
    /// </summary>
    public sealed class VirtualizedListView : MonoBehaviour, IDisposable
    {
        private readonly List<IVirtualizedListItem> rows = new List<IVirtualizedListItem>();
        private IVirtualizedItemFactory factory;
        private IEnumerable data;

        public UIScrollView ScrollView { get; set; }

        public UIPanel Panel { get; set; }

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
                _Refresh();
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
                _Refresh();
            }
        }

        /// <summary>
        /// Removes the rows and scrolls back to the top.
        /// </summary>
        public void Reset()
        {
            foreach (IVirtualizedListItem row in rows)
                row.Dispose();
            rows.Clear();
            if (ScrollView != null)
                ScrollView.ResetPosition();
        }

        private void _OnCollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            _Refresh();
        }

        private void _Refresh()
        {
            if (factory == null)
                return;
            object[] items = data == null ? new object[0] : data.Cast<object>().ToArray();
            while (rows.Count > items.Length)
            {
                rows[rows.Count - 1].Dispose();
                rows.RemoveAt(rows.Count - 1);
            }
            while (rows.Count < items.Length)
                rows.Add(factory.Create(gameObject));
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
