using System;

namespace Mineria.Data
{
    /// <summary>
    /// Base of the objects that release what they hold once: Dispose runs _DisposeInternal a single time.
    /// </summary>
    public abstract class DisposableObject : IDisposable
    {
        protected bool _isDisposed;

        [Exposed]
        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
            _DisposeInternal();
        }

        protected virtual void _DisposeInternal()
        {
        }
    }
}
