using UnityEngine;

/// <summary>
/// What a tap on a member in a guild's member list opens: the member's profile.
/// </summary>
public static class GuildMemberProfile
{
    public static void Open(Rect area, PlayerState member, ServiceHub.GUI.Dialog.GuildDialog guildDialog)
    {
        ArenaMessageBuilder.Open(guildDialog == null ? null : guildDialog.Host, member);
    }
}
