using System;
using System.Collections.Generic;
using Mineria;
using Mineria.Data;
using Mineria.Network;
using Mineria.Utils;
/// <summary>
/// A singleton class representing all events that are currently available to the client, if any;
/// as well as faction statistic rankings. This allows for better fail safe since a single
/// manager is updating these variables.
/// </summary>
public sealed class EventStatCache {
    /// <summary>
    /// events and stats hold server data. savedStats holds stats persisted through ScreenInfo. Each
    /// snapshot array is rebuilt lazily and set to null on every change to its store.
    /// </summary>
    TimedEventInfo[] eventsSnapshot;
    StatEntry[] statsSnapshot;
    readonly Dictionary<string, TimedEventInfo>
    events = new Dictionary<string, TimedEventInfo>();
    readonly Dictionary<string, StatEntry>
    stats = new Dictionary<string, StatEntry>();
    Dictionary<string, StatEntry> savedStats;
    string initializedUserId;
    DateTime nextRefresh;
    DisposableEvent changedEvent = new DisposableEvent();
    DisposableEvent eventStateEvent = new DisposableEvent();
    /// <summary>
    /// Readonly copies of the events being managed.
    /// </summary>
    public TimedEventInfo[] Events {
        // The snapshot is built once under the lock. Every caller then gets the same array until
        // the next change, so callers must not modify it.
        get {
            if ((eventsSnapshot == null)) {
                lock (events) {
                    if ((eventsSnapshot == null)) {
                        TimedEventInfo[] snapshot = new TimedEventInfo[events.Count];
                        events.Values.CopyTo(snapshot, 0);
                        eventsSnapshot = snapshot;
                    }
                }
            }
            return eventsSnapshot;
        }
    }
    /// <summary>
    /// Readonly copies of the stats being managed.
    /// </summary>
    public StatEntry[] Stats {
        get {
            if ((statsSnapshot == null)) {
                lock (stats) {
                    if ((statsSnapshot == null)) {
                        StatEntry[] snapshot = new StatEntry[stats.Count];
                        stats.Values.CopyTo(snapshot, 0);
                        statsSnapshot = snapshot;
                    }
                }
            }
            return statsSnapshot;
        }
    }
    /// <summary>
    /// Loads lazily, once. A null load leaves the dictionary empty, and a duplicate hpq keeps the
    /// last entry. This locks on this, as ScheduleRefresh does.
    /// </summary>
    private Dictionary<string, StatEntry> GetSavedStats() {
        if ((savedStats == null)) {
            lock (this) {
                if ((savedStats == null)) {
                    Dictionary<string, StatEntry> saved = new Dictionary<string, StatEntry>();
                    StatEntry[] loaded = ScreenInfo.jim<StatEntry[]>(k.chj.bah);
                    if ((loaded != null)) {
                        for (int i = 0; i < loaded.Length; i++) {
                            saved[loaded[i].hpq] = loaded[i];
                        }
                    }
                    savedStats = saved;
                }
            }
        }
        return savedStats;
    }
    /// <summary>
    /// savedStats must already exist; SetStat calls GetSavedStats first. Only stats whose event is
    /// still in events are written. Saved stats of other events are left out of storage but kept in
    /// memory.
    /// </summary>
    private void SaveStats() {
        List<StatEntry> active = new List<StatEntry>();
        foreach (StatEntry stat in savedStats.Values) {
            if (events.ContainsKey(stat.hpq)) {
                active.Add(stat);
            }
        }
        ScreenInfo.jij(active.ToArray(), k.chj.bah);
    }
    /// <summary>
    /// Gets the current stat of the current event.
    /// </summary>
    /// <param name="eventId">The id of the target event.</param>
    /// <returns>The statistic information or null if not initialized.</returns>
    public StatEntry GetStat(string eventId) {
        // Reads the locally saved stat. GetStoredStat reads the server stat.
        StatEntry stat;
        if (GetSavedStats().ContainsKey(eventId)) {
            stat = GetSavedStats()[eventId];
        } else {
            stat = null;
        }
        return stat;
    }
    /// <summary>
    /// Gets the current stat of the current event.
    /// </summary>
    /// <param name="eventId">The id of the target event.</param>
    /// <returns>The statistic information or null if not initialized.</returns>
    public StatEntry GetStoredStat(string eventId) {
        StatEntry stat;
        if ((stats.ContainsKey(eventId))) {
            stat = (stats[eventId]);
        } else {
            stat = null;
        }
        return stat;
    }
    /// <summary>
    /// Returns the event information of the target.
    /// </summary>
    /// <param name="eventId">The event id of the target event.</param>
    /// <returns>The event information related to the target or null if not found.</returns>
    public TimedEventInfo GetEvent(string eventId) {
        TimedEventInfo timedEvent;
        if (events.ContainsKey(eventId)) {
            timedEvent = events[eventId];
        } else {
            timedEvent = null;
        }
        return timedEvent;
    }
    /// <summary>
    /// Saves the stat of the target event.
    /// </summary>
    /// <param name="stat">The stat to save.</param>
    public void SetStat(StatEntry stat) {
        // Order: update in memory, persist, then notify.
        GetSavedStats()[stat.hpq] = stat;
        SaveStats();
        RaiseChanged();
    }
    /// <summary>
    /// Returns the total bonus of all events.
    /// </summary>
    /// <returns>The total bonus.</returns>
    public int GetTotalEventBonus() {
        int mod = 0;
        foreach (string evt in events.Keys) {
            mod += GetEventBonus(evt);
        }
        return mod;
    }
    /// <summary>
    /// Returns the score modifier of the target.
    /// </summary>
    /// <param name="eventId">The targeted event.</param>
    /// <returns>The total score modification for the target.</returns>
    public int GetEventBonus(string eventId) {
        int mod = 0;
        TimedEventInfo timedEvent = GetEvent(eventId);
        if ((timedEvent != null)) {
            // The server stat is passed first and the saved stat second. Either may be null.
            mod = timedEvent.GetScoreGap(GetStoredStat(eventId), GetStat(eventId));
        }
        return mod;
    }
    /// <summary>
    /// Gets if the manager has been initialized.
    /// </summary>
    public bool IsInitialized {
        get {
            // True only after LoadFromResponse ran for the same user id, compared ignoring case.
            // After a user switch it stays false until the next load.
            if (!String.IsNullOrEmpty(initializedUserId) && PlayerState.Current != null &&
            String.Equals(initializedUserId, PlayerState.Current.PlayerId, StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Updates the event manager.
    /// </summary>
    /// <param name="response">The server response to parse.</param>
    public void LoadFromResponse(EventsResponse response) {
        // A null list keeps the current events. A non-null list, even an empty one, replaces them
        // all. Null entries are skipped and a duplicate id keeps the last entry. The same rules
        // apply to the stats below.
        if ((response.Events != null)) {
            lock (events) {
                events.Clear();
                foreach (TimedEventInfo timedEvent in response.Events) {
                    if (timedEvent != null) events[timedEvent.Id] = timedEvent;
                }
                eventsSnapshot = null;
            }
        }
        if ((response.Stats != null)) {
            lock (stats) {
                stats.Clear();
                foreach (StatEntry stat in response.Stats) {
                    if (stat != null) stats[stat.hpq] = stat;
                }
                statsSnapshot = null;
            }
        }
        // Pruned before the user id is recorded and listeners are notified.
        RemoveExpired();
        // PlayerState.Current must be set here.
        initializedUserId = PlayerState.Current.PlayerId;
        RaiseChanged();
    }
    /// <summary>
    /// Updates the event information of the target event.
    /// </summary>
    /// <param name="timedEvent">The target event to update.</param>
    public void SetEvent(TimedEventInfo timedEvent) {
        // Replaces by id. An event that is already expired is removed again by RemoveExpired
        // below.
        lock (events) {
            events[timedEvent.Id] = timedEvent;
            eventsSnapshot = null;
        }
        RemoveExpired();
        RaiseChanged();
    }
    /// <summary>
    /// Updates the stat information of the target event.
    /// </summary>
    /// <param name="stat">The target stat to update.</param>
    public void SetStoredStat(StatEntry stat) {
        lock (stats) {
            stats[stat.hpq] = stat;
            statsSnapshot = null;
        }
        RemoveExpired();
        RaiseChanged();
    }
    /// <summary>
    /// Removes all expired events.
    /// </summary>
    public void RemoveExpired() {
        // Ids are collected first because a Dictionary cannot be changed while it is being
        // enumerated.
        HashSet<string> expired = new HashSet<string>();
        lock (events) {
            foreach (TimedEventInfo timedEvent in events.Values) {
                if (timedEvent.IsExpired) {
                    expired.Add(timedEvent.Id);
                }
            }
            if ((expired.Count > 0)) {
                foreach (string id in expired) {
                    events.Remove(id);
                }
                eventsSnapshot = null;
            }
        }
        if ((expired.Count > 0)) {
            // Server stats of expired events are removed too. savedStats is left as it is.
            lock (stats) {
                foreach (string id in expired) {
                    if (stats.ContainsKey(id)) {
                        stats.Remove(id);
                    }
                }
                statsSnapshot = null;
            }
        }
    }
    /// <summary>
    /// Sets the refresh period for the stats list.
    /// </summary>
    /// <param name="delay">The total time to delay the next stats refresh.</param>
    public void ScheduleRefresh(int delay) {
        // Only one refresh is pending at a time. ScheduleRefresh(60) at time t ignores further
        // calls until t + 60 seconds. The first call always passes, because nextRefresh starts at
        // DateTime.MinValue.
        lock (this) {
            if ((DateTime.Now > nextRefresh)) {
                nextRefresh = DateTime.Now.AddSeconds(delay);
                UpdateManager.BeginInvoke(OnRefreshDue, delay);
            }
        }
    }
    /// <summary>
    /// Refreshes the current stats of all active events.
    /// </summary>
    public void RequestRefresh() {
        EventsRequest request = new EventsRequest();
        // The reply goes to OnEventsResponse. Only a successful reply reaches LoadFromResponse, so
        // a failure leaves the cache unchanged.
        new RequestBuilder().Send(request).SetCallback(OnEventsResponse);
    }
    /// <summary>
    /// Activates the stat of its event if allowed.
    /// </summary>
    public void TryActivateStat(StatEntry stat) {
        // Skipped during loading or battle, and when the stat's event is not cached.
        if (!(DialogHelper.IsLoadingOrBattle()) && events.ContainsKey(stat.hpq)) {
            TimedEventInfo timedEvent = events[stat.hpq];
            if (timedEvent != null && Array.IndexOf(timedEvent.Timing.StatStages, stat.Stage) >= 0) {
                StatActivator.NotifyStage(timedEvent, stat.Stage);
            }
        }
    }
    /// <summary>
    /// Determines if the update state for kingdom event.
    /// </summary>
    /// <param name="currentCity">Current user city</param>
    /// <param name="targetCity">Target city</param>
    /// <returns>True if the changes should be reflected on the client, false otherwise.</returns>
    public bool HasActiveConflict(string currentCity, string targetCity) {
        // This also applies to last one standing for the faction invasions on your zone.
        bool result = false;
        foreach (TimedEventInfo timedEvent in events.Values) {
            if (timedEvent.IsActive) {
                // A kingdom invasion needs both cities in CoveredCities. For any other event,
                // IsLastOneStanding also needs one of the two cities to equal ContestedCity. The first match
                // ends the search.
                if (timedEvent.Timing.IsKingdom && timedEvent.Timing.IsInvasion && timedEvent.Timing.CoveredCities != null) {
                    if ((Array.IndexOf(timedEvent.Timing.CoveredCities, currentCity) >= 0) &&
                    (Array.IndexOf(timedEvent.Timing.CoveredCities, targetCity) >= 0)) {
                        result = true;
                        break;
                    }
                } else if (timedEvent.Timing.IsLastOneStanding && timedEvent.Timing.CoveredCities != null) {
                    if ((Array.IndexOf(timedEvent.Timing.CoveredCities, currentCity) >= 0) &&
                    (Array.IndexOf(timedEvent.Timing.CoveredCities, targetCity) >= 0)) {
                        if (currentCity.CompareTo(timedEvent.Timing.ContestedCity) == 0 ||
                        targetCity.CompareTo(timedEvent.Timing.ContestedCity) == 0) {
                            result = true;
                            break;
                        }
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Determins if the kingdom event instance is on the target city.
    /// </summary>
    /// <param name="city">The target city.</param>
    /// <param name="zone">The target zone.</param>
    /// <returns>True if the kingdom event instance is on a city.</returns>
    public bool HasActiveKingdomLink(string city, string zone) {
        bool result = false;
        foreach (TimedEventInfo timedEvent in events.Values) {
            if (timedEvent.IsActive && timedEvent.Timing.IsKingdom && timedEvent.Timing.CoveredCities != null &&
            timedEvent.Timing.CoversCityInZone(city, zone)) {
                result = true;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// Determins if the kingdom event is a risky target in your zone.
    /// </summary>
    /// <param name="cityDataId">The target city.</param>
    /// <param name="zone">The target zone.</param>
    /// <returns>True if the kingdom event is a threat to the target.</returns>
    public bool HasActiveKingdomTie(string cityDataId, string zone) {
        bool result = false;
        foreach (TimedEventInfo timedEvent in events.Values) {
            if (timedEvent.IsActive && timedEvent.Timing.IsKingdom && timedEvent.Timing.CoveredCities != null &&
            timedEvent.Timing.CoversCityOutsideZone(cityDataId, zone)) {
                result = true;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// Determins if an active kingdom event with an open temple covers both cities.
    /// </summary>
    /// <param name="fromCity">The starting city.</param>
    /// <param name="targetCity">The target city.</param>
    /// <returns>True if the kingdom event with an open temple covers both cities.</returns>
    public bool HasOpenTemplePath(string fromCity, string targetCity) {
        bool result = false;
        foreach (TimedEventInfo timedEvent in events.Values) {
            if (timedEvent.IsActive && timedEvent.Timing.IsKingdom && timedEvent.Timing.IsTempleOpen && timedEvent.Timing.CoveredCities != null &&
            (Array.IndexOf(timedEvent.Timing.CoveredCities, fromCity) >= 0) &&
            (Array.IndexOf(timedEvent.Timing.CoveredCities, targetCity) >= 0)) {
                result = true;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// Determins if an active kingdom event with an open fortress covers both cities.
    /// </summary>
    /// <param name="fromCity">The starting city.</param>
    /// <param name="targetCity">The target city.</param>
    /// <returns>True if the kingdom event with an open fortress covers both cities.</returns>
    public bool HasOpenFortressPath(string fromCity, string targetCity) {
        bool result = false;
        foreach (TimedEventInfo timedEvent in events.Values) {
            if (timedEvent.IsActive && timedEvent.Timing.IsKingdom && timedEvent.Timing.IsFortressOpen && timedEvent.Timing.CoveredCities != null &&
            (Array.IndexOf(timedEvent.Timing.CoveredCities, fromCity) >= 0) &&
            (Array.IndexOf(timedEvent.Timing.CoveredCities, targetCity) >= 0)) {
                result = true;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// Determines if the target city is being invaded.
    /// </summary>
    /// <param name="targetCity">The target city.</param>
    /// <returns>True if the target city is being invaded.</returns>
    public bool IsInvadingRegion(string targetCity) {
        bool result = false;
        foreach (TimedEventInfo timedEvent in events.Values) {
            if (timedEvent.IsActive && timedEvent.Timing.IsKingdom && timedEvent.Timing.IsInvasion && timedEvent.Timing.CoveredCities != null &&
            (Array.IndexOf(timedEvent.Timing.CoveredCities, targetCity) >= 0)) {
                result = true;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// Determines if the target city is an evil city for the rival faction in an active event.
    /// </summary>
    /// <param name="targetCity">The target city.</param>
    /// <returns>True if an active event marks the city as evil for the rival faction.</returns>
    public bool IsEvilCityForFaction(string targetCity) {
        bool result = false;
        // A null or empty target gives false without scanning. The comparison with ContestedCity is ordinal
        // and case-sensitive.
        if (!String.IsNullOrEmpty(targetCity)) {
            foreach (TimedEventInfo timedEvent in events.Values) {
                if (timedEvent.IsActive && (timedEvent.Timing != null) && String.Equals(timedEvent.Timing.ContestedCity, targetCity)) {
                    if (timedEvent.Timing.EvilCityForRivalFaction) {
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Registers a listener for changes of the events or stats.
    /// </summary>
    /// <param name="action">The target delegate.</param>
    public void AddChangedListener(Action action) {
        changedEvent.Register(action);
    }
    /// <summary>
    /// Unregisters a listener for changes of the events or stats.
    /// </summary>
    /// <param name="action">The target delegate.</param>
    public void RemoveChangedListener(Action action) {
        changedEvent.Unregister(action);
    }
    void RaiseChanged() {
        // Listeners run later through UpdateManager, not inside the caller. Each change queues its
        // own call.
        UpdateManager.BeginInvoke(InvokeChanged);
    }
    /// <summary>
    /// A one-time event that invokes when the target event is hit.
    /// </summary>
    /// <param name="action">The target callback.</param>
    public void AddEventStateListener(Action<TimedEventInfo, bool> action) {
        eventStateEvent.Register(action);
    }
    /// <summary>
    /// A one-time event that invokes when the target event is hit.
    /// </summary>
    /// <param name="action">The target callback.</param>
    public void RemoveEventStateListener(Action<TimedEventInfo, bool> action) {
        eventStateEvent.Unregister(action);
    }
    /// <summary>
    /// Dispatches the latest event information to all instances.
    /// </summary>
    public void NotifyEventStateChanged(TimedEventInfo timedEvent, bool changed) {
        // Listeners are one-shot: the list is cleared right after invoking, so they must register
        // again for the next notification.
        UpdateManager.BeginInvoke(delegate {
            eventStateEvent.Invoke(timedEvent, changed);
            eventStateEvent.Clear();
        });
    }
    void OnRefreshDue() {
        RequestRefresh();
    }
    void OnEventsResponse(EventsResponse response, PropertyChange command) {
        if (BaseResponse.SUCCESS(response))
            LoadFromResponse(response);
    }
    void InvokeChanged() {
        changedEvent.Invoke();
    }
    /// <summary>
    /// Created by the static initializer, so there is one instance for the type.
    /// </summary>
    static EventStatCache instance = new EventStatCache();
    /// <summary>
    /// The singleton instance.
    /// </summary>
    public static EventStatCache Instance {
        get { return instance; }
    }
}
