/*
 * Keeps model objects observable: each property setter raises PropertyChanged only when the value
 * really changes. BeginUpdate and EndUpdate nest through a depth counter, and changes made
 * meanwhile are gathered in one PropertyNameCollection. That collection is raised as a single
 * batch event when the depth returns to zero.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Mineria.Data
{
    /// <summary>
    /// A model object that raises PropertyChanged when a property really changes. Between BeginUpdate and EndUpdate
    /// the changed names are gathered and raised once, as one event, at the outermost EndUpdate.
    /// </summary>
    public abstract class ObservableEntity : DisposableObject, INotifyPropertyChanged, IBatchableUpdate
    {
        private int _updateDepth;
        private PropertyNameCollection _pendingNames;

        public event PropertyChangedEventHandler PropertyChanged;

        public void BeginUpdate()
        {
            _updateDepth++;
        }

        public void EndUpdate()
        {
            // An EndUpdate without a matching BeginUpdate does nothing. Only the outermost call
            // raises, and only if something changed. The pending set is cleared before invoking,
            // so a handler's own changes are not mixed into it.
            if (_updateDepth > 0 && --_updateDepth == 0 && _pendingNames != null)
            {
                PropertyNameCollection names = _pendingNames;
                _pendingNames = null;
                PropertyChanged?.Invoke(this, new PropertyNameCollection.BatchEventArgs(names));
            }
        }

        /// <summary>Drops the changes gathered since BeginUpdate without raising them.</summary>
        public void ResetChanges()
        {
            _pendingNames = null;
        }

        protected void _SetProperty<T>(string name, ref T field, T value)
        {
            // An equal value returns early, so nothing is raised or gathered.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            _NotifyPropertyChanged(name);
        }

        protected void _SetProperty<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            _SetProperty(name, ref field, value);
        }

        protected void _NotifyPropertyChanged(string name)
        {
            _NotifyPropertyChanged(new PropertyChangedEventArgs(name));
        }

        protected void _NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            // Names go into a set, so a property changed twice in a batch is reported once.
            if (_updateDepth > 0)
                (_pendingNames ?? (_pendingNames = new PropertyNameCollection())).Merge(new PropertyNameCollection(e));
            else
                PropertyChanged?.Invoke(this, e);
        }

        protected override void _DisposeInternal()
        {
            PropertyChanged = null;
        }
    }
}
