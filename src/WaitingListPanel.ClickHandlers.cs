using UnityEngine;

public partial class WaitingListPanel
{
    private sealed partial class ClickHandlers
    {
        /// <summary>
        /// Opens the event's group for the player: the standings, and a way to join.
        /// </summary>
        internal void OnInfoButtonClick(GameObject button)
        {
            GroupPickerDialog.Open(PlayerState.Current.PlayerId, owner.status.Id);
        }

        /// <summary>
        /// Opens the event's group for the player's guild.
        /// </summary>
        internal void OnGuildButtonClick(GameObject button)
        {
            if (PlayerState.Current.GuildInfo != null)
                GroupPickerDialog.Open(PlayerState.Current.GuildInfo.GuildID, owner.status.Id);
        }
    }
}
