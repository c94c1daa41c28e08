using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Mineria.Data
{
    /// <summary>
    /// A list of handlers of any delegate type, called with the arguments given to Invoke and dropped by Clear or Dispose.
    /// </summary>
    public sealed class DisposableEvent : DisposableObject
    {
        private Delegate _handlers;

        /// <summary>
        /// Delegate.Combine throws if the handler's type differs from those already held.
        /// </summary>
        public void Register(Delegate handler)
        {
            _handlers = Delegate.Combine(_handlers, handler);
        }

        /// <summary>
        /// Delegate.Remove takes out the last registration of that handler only.
        /// </summary>
        public void Unregister(Delegate handler)
        {
            _handlers = Delegate.Remove(_handlers, handler);
        }

        public void Clear()
        {
            _handlers = null;
        }

        public void Invoke(params object[] args)
        {
            // This takes a snapshot, so handlers added or removed during the call take effect from
            // the next Invoke.
            Delegate handlers = _handlers;
            if (handlers != null)
                foreach (Delegate handler in handlers.GetInvocationList())
                {
                    try
                    {
                        // The arguments must match each handler's parameters, or DynamicInvoke
                        // throws.
                        handler.DynamicInvoke(args);
                    }
                    catch (TargetInvocationException e)
                    {
                        // The handler's own exception is rethrown with its stack kept. Handlers
                        // after it are not called.
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
        }

        protected override void _DisposeInternal()
        {
            Clear();
        }
    }
}
