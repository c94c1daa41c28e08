using System.Collections.Generic;
using System.ComponentModel;

namespace Mineria.Data
{
    /// <summary>
    /// The names of the properties that one PropertyChanged event reports: one name, or all the names of a batch
    /// (ObservableEntity.BeginUpdate/EndUpdate).
    /// </summary>
    public sealed class PropertyNameCollection
    {
        private readonly HashSet<string> _names = new HashSet<string>();

        public PropertyNameCollection(PropertyChangedEventArgs e)
        {
            BatchEventArgs batch = e as BatchEventArgs;
            if (batch != null)
                _names.UnionWith(batch.Names._names);
            else if (e.PropertyName != null)
                _names.Add(e.PropertyName);
        }

        internal PropertyNameCollection()
        {
        }

        /// <summary>
        /// True if any of the names is in the collection.
        /// </summary>
        public bool Contains(params object[] names)
        {
            foreach (object name in names)
                if (name != null && _names.Contains(name.ToString()))
                    return true;
            return false;
        }

        public void Merge(PropertyNameCollection other)
        {
            _names.UnionWith(other._names);
        }

        internal sealed class BatchEventArgs : PropertyChangedEventArgs
        {
            public readonly PropertyNameCollection Names;

            public BatchEventArgs(PropertyNameCollection names) : base(string.Join(",", names._names))
            {
                Names = names;
            }
        }
    }
}
