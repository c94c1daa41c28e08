/*
 * Collects serialized request entries in a sorted list and sends them in batches that share one
 * request type. Enqueue adds an entry with priority, timestamp, type, serialized label and an
 * insertion order, re-sorts, and checks the timing at once. OnUpdate runs each frame through
 * UpdateManager and after each response; it flushes when the head entry has waited past
 * FirstEntryMaxSeconds or the tail entry past LastEntryDelaySeconds. Error responses go to
 * registered handlers. One shared instance is created lazily and released through ReleaseInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mineria.GUI;
using Mineria.Data;
using Mineria.Utils;
using Mineria.Network;

public sealed class RequestBatcher : DisposableObject, IUpdatable
{
    #region variables
    public static double LastEntryDelaySeconds = 5.0; // how long the newest entry waits before the batch is sent
    public static double FirstEntryMaxSeconds = 30.0; // the longest the oldest entry may wait

    /// <summary>
    /// Shared instance, created on the first GetInstance call and released by ReleaseInstance.
    /// </summary>
    private static RequestBatcher instance;
    private List<TimedEntry> entries;
    private int nextOrder = 0;
    protected DisposableEvent responseHandlers = new DisposableEvent();

    private static object instanceLock = new Object();
    #endregion

    #region static properties and methods

    public static RequestBatcher GetInstance()
    {
        // Double-checked locking: the unlocked test avoids the lock once the instance exists, and
        // the locked test stops two threads from both creating one.
        if (instance == null)
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new RequestBatcher();
                }
            }
        }

        return instance;
    }

    public static void ReleaseInstance()
    {
        lock (instanceLock)
        {
            if (instance != null)
            {
                PrefabUtils.ReleaseObject<RequestBatcher>(ref instance);
            }
        }
    }

    #endregion

    #region constructors

    private RequestBatcher() : base()
    {
        entries = new List<TimedEntry>();

        // From here on, OnUpdate runs in the Update group until _DisposeInternal unregisters it.
        UpdateManager.RegisterCallback(this, UpdateManager.UpdateGroup.Update);
    }

    #endregion

    #region public properties and methods

    public void AddResponseHandler(RequestBatcher.ResponseHandler a)
    {
        this.responseHandlers.Register(a);
    }

    public void RemoveResponseHandler(RequestBatcher.ResponseHandler a)
    {
        this.responseHandlers.Unregister(a);
    }

    #endregion

    #region DisposableObject

    protected override void _DisposeInternal()
    {
        UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.Update);

        this.responseHandlers.Dispose();
    }

    #endregion

    #region public methods

    public void Enqueue(int a, Object b, Type c, DateTime d)
    {
        lock (this)
        {
            // nextOrder grows with each Enqueue, so every entry gets a distinct Order; e.g. the
            // first three get 0, 1 and 2.
            this.entries.Add(new TimedEntry
            {
                Priority = a,
                Timestamp = d,
                ElementType = c,
                Label = DataSerializer.Serialize<object>(b),
                Order = this.nextOrder++
            });
            // Sorting after every add means OnUpdate and FlushBatch read the head and tail by
            // sorted position, not by arrival.
            this.entries.Sort();
        }

        this.OnUpdate();
    }

    public void OnUpdate()
    {
        lock (this)
        {
            if (this.entries.Count > 0)
            {
                if (((ServerClock.GetNow() - this.entries[0].Timestamp).TotalSeconds > FirstEntryMaxSeconds) || ((ServerClock.GetNow() - this.entries[this.entries.Count - 1].Timestamp).TotalSeconds > LastEntryDelaySeconds))
                {
                    this.FlushBatch();
                }
            }
        }
    }

    public void FlushBatch()
    {
        lock (this)
        {
            if (this.entries.Count > 0)
            {
                // Only the leading run of entries sharing the head's ElementType is taken; entries
                // after the first different type wait for a later flush.
                Type type = this.entries[0].ElementType;
                List<TimedEntry> list = new List<TimedEntry>();
                while (this.entries.Count > 0 && this.entries[0].ElementType.Equals(type))
                {
                    list.Add(this.entries[0]);
                    this.entries.RemoveAt(0);
                }

                // The stored element type is instantiated as the request itself, so it must be a
                // BatchRequest with a public parameterless constructor, or creation or the cast
                // throws.
                BatchRequest noBase = (BatchRequest)Activator.CreateInstance(type);
                noBase.SetCallback(this.OnBatchResponse);
                noBase.SetBlocking(false);

                noBase.Send(new BatchPayload()
                {
                    Entries = list.ToArray()
                });
            }
        }
    }
    #endregion
    #region private methods

    private void OnBatchResponse(BaseResponse a, PropertyChange b)
    {
        lock (this)
        {
            // Only responses carrying an Error reach the handlers; successful ones are not
            // forwarded.
            if (a.Error != null)
            {
                this.responseHandlers.Invoke(a);
            }
        }

        // In play mode, the timing check decides whether the next batch goes. Outside play mode,
        // the next batch is sent straight away, so each response sends another batch until the
        // list is empty.
        if (UnityEngine.Application.isPlaying)
        {
            this.OnUpdate();
        }
        else
        {
            this.FlushBatch();
        }
    }

    #endregion

    #region events

    public delegate void ResponseHandler(BaseResponse p0);

    #endregion
}
