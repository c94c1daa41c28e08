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
    /// <summary>The entries of a ranking (RankingCommand), as its reply carries them.</summary>
    public ListEntry[] MembersArray;
    /// <summary>How a player gets in: 0 joins at once, 1 applies and waits for the guild's answer.</summary>
    public int JoinType;
    public int Faction;
    private Continent continent;

    /// <summary>The guild's continent: where the reply names the player's own, the continent object the player holds.</summary>
    public Continent Continent
    {
        get { return continent; }
        set { continent = value != null && PlayerState.Current != null && value.IsSame(PlayerState.Current.Continent) ? PlayerState.Current.Continent : value; }
    }
    /// <summary>The guild's arena signup and faction selection, open until their ends.</summary>
    public bool IsArenaSignupEnabled, IsArenaSignedUp, IsArenaFactionSelectionEnabled;
    public System.DateTime ArenaSignupEnd, ArenaFactionSelectionEnd;

    /// <summary>Seconds until the guild's arena signup closes.</summary>
    public float ArenaSignupTime
    {
        get { return (float)(ArenaSignupEnd - System.DateTime.UtcNow).TotalSeconds; }
    }

    public float ArenaFactionSelectionTime
    {
        get { return (float)(ArenaFactionSelectionEnd - System.DateTime.UtcNow).TotalSeconds; }
    }

    public GuildResearch[] Researches = new GuildResearch[0];

    public GuildResearch GetResearch(int id)
    {
        return Researches[id];
    }
    /// <summary>The guild's coat of arms, packed (CoatOfArms.Pack).</summary>
    public int CoA;
    public int GiftLevel;
    /// <summary>The guild's score in the list it is shown in.</summary>
    public double GuildStatsValue;
    /// <summary>How a list row shows it: 0 the guild, 1 and 2 a notice in its place.</summary>
    public int gcw;
    /// <summary>The marker of what joining asks for, named as the row's child that shows it; null for none.</summary>
    public string gcx;
    private bool isSelected;

    public bool IsSelected
    {
        get { return isSelected; }
        set { _SetProperty(ref isSelected, value); }
    }

    /// <summary>
    /// Shows that player's main city on the map.
    /// </summary>
    public static void ShowMainCity(PlayerState user)
    {
        ServiceHub.Scene.MainScene.JumpTo(user.Continent, new UnityEngine.Vector2(user.MainCity.X, user.MainCity.Y));
    }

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
        new GuildMemberRequest().Send(new AlphaRecord { Key = guild.gid.ToString(), Type = type }).SetCallback((reply, connection) =>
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
                MessageBox2.ShowBriefly((ServerErrorCode)reply.Error.Id);
            }
            if (done != null)
            {
                done(reply, connection);
            }
        });
    }

    /// <summary>Plots the guild registered, by their region's ComplexMapCellID: 1 for a registered plot.</summary>
    public System.Collections.Generic.Dictionary<string, int> Plots = new System.Collections.Generic.Dictionary<string, int>();

    public int GetPlot(string complexMapCellId)
    {
        return Plots.TryGetValue(complexMapCellId, out int plot) ? plot : 0;
    }
}
