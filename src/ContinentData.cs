using Mineria.Data;

/// <summary>
/// A guild (alliance) as lists and searches show it; its members come with the jobs that use them.
/// </summary>
public sealed class ContinentData : ObservableEntity
{
    public long gid;
    public string Name;
    public string ShortCode;
    public string Leader;
    public int MemberCount;
    /// <summary>How a player gets in: 0 joins at once, 1 applies and waits for the guild's answer.</summary>
    public int JoinType;
    public int Faction;

    /// <summary>
    /// Applies to the guild.
    /// </summary>
    public static void RequestJoin(ContinentData guild)
    {
        Send(guild, 1, null);
    }

    /// <summary>
    /// Joins the guild; done, if given, gets the reply too.
    /// </summary>
    public static void RequestJoin(ContinentData guild, CommandBase<AlphaRecord, BetaRecord>.Callback done)
    {
        Send(guild, 0, done);
    }

    // A reply with the guild makes the player its member; a refusal shows the server's reason.
    private static void Send(ContinentData guild, int type, CommandBase<AlphaRecord, BetaRecord>.Callback done)
    {
        new GuildMemberRequest().fob(new AlphaRecord { kiy = guild.gid.ToString(), Type = type }).foa((reply, connection) =>
        {
            if (BaseResponse.SUCCESS(reply))
            {
                if (reply.Guild != null)
                {
                    PlayerState.Current.GuildInfo = reply.Guild;
                }
            }
            else if (reply != null)
            {
                MessageBox2.cfz((ServerErrorCode)reply.Error.Id);
            }
            if (done != null)
            {
                done(reply, connection);
            }
        });
    }
}
