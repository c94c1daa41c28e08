using UnityEngine;

/// <summary>
/// What a tap on an applicant in a guild's application list opens: the applicant's profile.
/// </summary>
public static class GuildApplicantProfile
{
    public static void Open(Rect area, PlayerState applicant, ServiceHub.GUI.Dialog.GuildDialog guildDialog)
    {
        ArenaMessageBuilder.Open(guildDialog == null ? null : guildDialog.Host, applicant);
    }
}
