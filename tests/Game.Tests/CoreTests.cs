using System.Collections.Generic;
using Mineria.Data;
using Mineria.Utils;
using UnityEngine;
using Xunit;

// The engine's frame loop is one global state: these tests tick it alone, never beside another collection.
[CollectionDefinition("Engine frame loop", DisableParallelization = true)]
public class EngineFrameLoop
{
}

[Collection("Engine frame loop")]
public class CoreTests
{
    private sealed class FrameCounter : IUpdatable
    {
        public int Count;

        public void OnUpdate()
        {
            Count++;
        }
    }

    [Fact]
    public void PropertyChangeIsRaisedOnceAndNotForTheSameValue()
    {
        var node = new TalentNode();
        var names = new List<string>();
        node.PropertyChanged += (sender, e) => names.Add(e.PropertyName);
        // The second assignment repeats the value and must raise nothing.
        node.Level = 2;
        node.Level = 2;
        Assert.Equal(new[] { "Level" }, names);
    }

    [Fact]
    public void ListChangeReachesCollectionChangedWithTheItem()
    {
        var marks = new MessageMarks();
        var changes = new List<CollectionChangedEventArgs>();
        marks.items.CollectionChanged += (sender, e) => changes.Add(e);
        var first = new MapLocationLink { Id = "m1" };
        marks.MarksArray = new[] { first };
        first.IsRead = true;
        // Refilling the list takes the old entry out and puts the new one in, keeping its read flag.
        var second = new MapLocationLink { Id = "m1" };
        marks.MarksArray = new[] { second };
        // The events come in order: the add of the first list, the remove of that entry, then the
        // add of the new one.
        Assert.Equal(NotifyCollectionChangedAction.Add, changes[0].Action);
        Assert.Equal(new[] { first }, changes[0].NewItems);
        Assert.Equal(NotifyCollectionChangedAction.Remove, changes[1].Action);
        Assert.Equal(new[] { first }, changes[1].OldItems);
        Assert.Equal(new[] { second }, changes[2].NewItems);
        Assert.True(second.IsRead);
    }

    [Fact]
    public void UpdateCallbackRunsEachFrameUntilUnregistered()
    {
        var counter = new FrameCounter();
        UpdateManager.RegisterCallback(counter, UpdateManager.UpdateGroup.Default);
        Engine.Tick(0.03f);
        Engine.Tick(0.03f);
        // Two ticks give two calls; after unregistering, the third tick must not call it.
        Assert.Equal(2, counter.Count);
        UpdateManager.UnregisterCallback(counter, UpdateManager.UpdateGroup.Default);
        Engine.Tick(0.03f);
        Assert.Equal(2, counter.Count);
    }

    [Fact]
    public void BeginInvokeRunsOnceAfterItsDelay()
    {
        int runs = 0;
        UpdateManager.BeginInvoke(() => runs++, 1f);
        // After 0.5 s of the 1 s delay it has not run. After the next 0.6 s (1.1 s in all) it runs
        // once, and a further tick must not repeat it.
        Engine.Tick(0.5f);
        Assert.Equal(0, runs);
        Engine.Tick(0.6f);
        Assert.Equal(1, runs);
        Engine.Tick(1f);
        Assert.Equal(1, runs);
    }
}
