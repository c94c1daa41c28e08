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
}
