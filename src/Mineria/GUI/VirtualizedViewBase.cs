using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mineria.Data;
using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// What VirtualizedListView and VirtualizedListView2 share: one row from the factory per item of Data,
    /// under this object, kept and placed again whenever Data or its content changes.
    /// </summary>
    public abstract class VirtualizedViewBase<TRow> : MonoBehaviour, IDisposable where TRow : IDisposable
    {
        protected readonly List<TRow> rows = new List<TRow>();
        private IEnumerable data;

        public UIScrollView ScrollView { get; set; }

        public UIPanel Panel { get; set; }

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

        /// <summary>Whether a factory is set: without one there are no rows.</summary>
        protected abstract bool HasFactory { get; }

        protected abstract TRow CreateRow();

        /// <summary>Gives each row its item and places it.</summary>
        protected abstract void Place(object[] items);

        /// <summary>
        /// Removes the rows and scrolls back to the top.
        /// </summary>
        public void Reset()
        {
            foreach (TRow row in rows)
                row.Dispose();
            rows.Clear();
            if (ScrollView != null)
                ScrollView.ResetPosition();
        }

        private void _OnCollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// Makes or removes rows to match Data, then gives each its item and places it.
        /// </summary>
        public void UpdateView()
        {
            if (!HasFactory)
                return;
            object[] items = data == null ? new object[0] : data.Cast<object>().ToArray();
            while (rows.Count > items.Length)
            {
                rows[rows.Count - 1].Dispose();
                rows.RemoveAt(rows.Count - 1);
            }
            while (rows.Count < items.Length)
                rows.Add(CreateRow());
            Place(items);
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
