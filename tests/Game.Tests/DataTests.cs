using System.Linq;
using Xunit;

public class DataTests
{
    [Fact]
    public void GameVersionComparesPartByPartAsNumbers()
    {
        // Parts compare as numbers, so 2 < 10. A missing part counts as zero, so 1.2 equals 1.2.0.
        Assert.True(new GameVersion("1.2") < new GameVersion("1.10"));
        Assert.True(new GameVersion("1.2") == new GameVersion("1.2.0"));
        Assert.True(new GameVersion("2.1") > new GameVersion("1.9.9"));
    }

    [Fact]
    public void ReflectionCacheReadsAndWritesColumnFields()
    {
        var record = new RangeBounds { Minimum = 3, Maximum = 9 };
        var members = ReflectionCache.Instance.GetMembers(typeof(RangeBounds));
        // Column fields come back under the keys A and B. A reads Minimum (3) and B reads Maximum
        // (9), in that order.
        Assert.Equal(new[] { "A", "B" }, members.Select(m => m.Key));
        Assert.Equal(new object[] { 3, 9 }, members.Select(m => m.Descriptor(record)));

        var copy = (RangeBounds)ReflectionCache.Instance.CreateInstance(typeof(RangeBounds));
        ReflectionCache.CreateFieldSetter(typeof(RangeBounds), typeof(RangeBounds).GetField("Maximum"))(copy, 12);
        Assert.Equal(12, copy.Maximum);
    }

    [Fact]
    public void ReflectionCacheLeavesOutExposedMembers()
    {
        var keys = ReflectionCache.Instance.GetMembers(typeof(ItemDefinition)).Select(m => m.Key).ToList();
        Assert.Contains("A", keys);
        Assert.DoesNotContain("Name", keys);
        Assert.DoesNotContain("Description", keys);
    }
}
