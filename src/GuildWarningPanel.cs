using System;
using Mineria.GUI;
using UnityEngine;

/// <summary>
/// Shown in place of a guild event's detail when the player has no guild: two buttons lead to the guilds,
/// one to return to a guild and one to find one.
/// </summary>
public sealed class GuildWarningPanel : UIControl
{
    public GuildWarningPanel(GameObject parent, Action onReturn, Action onContinue) : base("GuildWarningPanel", parent)
    {
        UIEventListener.Get(UIObject.GetChild("Return")).onClick = go => onReturn();
        UIEventListener.Get(UIObject.GetChild("Continue")).onClick = go => onContinue();
    }
}
