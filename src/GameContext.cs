using System;

/// <summary>
/// The counts behind the HUD's badges that belong to no single model: the guild help count's listeners
/// and the bag's badge.
/// </summary>
public sealed class GameContext
{
    public static readonly GameContext Current = new GameContext();

    private event EventHandler helpCountChanged;

    public void AddHelpCountChangedListener(EventHandler handler)
    {
        helpCountChanged += handler;
    }

    public void RemoveHelpCountChangedListener(EventHandler handler)
    {
        helpCountChanged -= handler;
    }

    /// <summary>
    /// The bag's badge: how many kinds of item the player holds that run out in time and have not yet.
    /// </summary>
    public int ItemBagBadge(PlayerState player)
    {
        return player.cpm.FindAll(item => item.ExpireTime != null && !item.IsExpired).Count;
    }

    private readonly System.Collections.Generic.Dictionary<int, int> seenByType = new System.Collections.Generic.Dictionary<int, int>();
    private readonly System.Collections.Generic.Dictionary<int, int> seenByKind = new System.Collections.Generic.Dictionary<int, int>();

    /// <summary>
    /// How many items of the type (or, byKind, resource items of the kind) the player holds.
    /// </summary>
    private static int Held(bool byKind, int key)
    {
        int held = 0;
        foreach (ServiceHub.Model.Item item in PlayerState.Current.cpm)
            if ((byKind ? item.Info.GetAttributeValue(19) : item.Info.AttributeType) == key)
                held += item.Amount;
        return held;
    }

    private static int Unseen(System.Collections.Generic.Dictionary<int, int> seen, bool byKind, int key)
    {
        int count;
        seen.TryGetValue(key, out count);
        return Math.Max(0, Held(byKind, key) - count);
    }

    /// <summary>Items of the type received since their list was last seen (MarkTypeSeen).</summary>
    public int CountUnseenOfType(int type)
    {
        return Unseen(seenByType, false, type);
    }

    public void MarkTypeSeen(int type)
    {
        seenByType[type] = Held(false, type);
    }

    /// <summary>Resource items of the kind received since their list was last seen (MarkKindSeen).</summary>
    public int CountUnseenOfKind(int kind)
    {
        return Unseen(seenByKind, true, kind);
    }

    public void MarkKindSeen(int kind)
    {
        seenByKind[kind] = Held(true, kind);
    }

    /// <summary>The city's buildings, heroes (the player's one hero) and officers (that hero while it is in the city).</summary>
    public int CountBuildings(SlotInfo city)
    {
        return city.Buildings.Count;
    }

    public int CountHeroes(SlotInfo city)
    {
        return PlayerState.Current.MainHero == null ? 0 : 1;
    }

    public int CountOfficers(SlotInfo city)
    {
        return PlayerState.Current.MainHero != null && PlayerState.Current.MainHero.IsInsideCity ? 1 : 0;
    }

    /// <summary>The offense tactics learnt: the hero's talents above level 0.</summary>
    public int CountOffenseTactics()
    {
        return PlayerState.Current.MainHero == null ? 0 : Array.FindAll(PlayerState.Current.MainHero.Units, talent => talent.Level > 0).Length;
    }

    /// <summary>The development books held: items of type 9.</summary>
    public int CountDevelopmentBooks()
    {
        return Held(false, 9);
    }
}
