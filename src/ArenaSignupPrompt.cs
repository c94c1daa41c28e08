/// <summary>
/// Asks whether to sign up for the day's arena battle; on yes signs up the player, or the player's guild
/// where the guild's signup applies (TroopTable, command 1302). The server's push then brings the state.
/// </summary>
public static class ArenaSignupPrompt
{
    public static ConfirmDialog2 Show()
    {
        ConfirmDialog2 prompt = ConfirmDialog2.Open(Localization.Get("mainmenu_soloarenasignup"), Localization.Get("DailyPvx_SoloCanSignupForDailyBattle"));
        prompt.SetCallback(button =>
        {
            if (button != 0)
                return;
            PlayerState player = PlayerState.Current;
            string id = player.GuildInfo == null && player.IsArenaSignupEnabled ? player.PlayerId : player.CurrentGuild.gid.ToString();
            new TroopTable().Send(new EventsRequest { TargetId = id }).SetCallback((reply, change) =>
            {
                if (!BaseResponse.SUCCESS(reply) && reply != null)
                    MessageBox2.ShowBriefly((ServerErrorCode)reply.Error.Id);
            });
        });
        return prompt;
    }
}
