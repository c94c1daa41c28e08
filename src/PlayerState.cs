using System;

/// <summary>
/// The logged-in player, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class PlayerState
{
    /// <summary>The player's id on the server.</summary>
    [Column("A")]
    public string coy;

    /// <summary>The id that replaces coy once the server tombstoned the player (IsTombstone).</summary>
    [Column("B")]
    public string cpp;

    [Column("C")]
    public bool IsTombstone;

    [Column("D")]
    public string Name;

    [Column("E")]
    public int Faction;

    [Column("F")]
    public Continent Continent;

    [Column("G")]
    public SlotInfo MainCity;

    [Column("H")]
    public ReportData Report = new ReportData();

    public static PlayerState Current { get; set; }

    /// <summary>
    /// The player's continent as the last session reply lists it, when it is under maintenance; else null.
    /// </summary>
    public Continent ContinentUnderMaintenance
    {
        get { Continent listed = ListedContinent(); return listed != null && listed.IsUnderMaintenance ? listed : null; }
    }

    public Continent ContinentNearMaintenance
    {
        get { Continent listed = ListedContinent(); return listed != null && listed.IsNearMaintenance ? listed : null; }
    }

    private Continent ListedContinent()
    {
        return BundleOffer.Current == null ? null : BundleOffer.Current.kyt(Continent.cce);
    }

    /// <summary>
    /// Logs in again for the player's state (part names what changed, 0 for all) and takes the reply as
    /// Current; done, if given, learns whether it came. The screen is not blocked meanwhile.
    /// </summary>
    public void crp(int part, Action<bool> done)
    {
        ze query = new ze();
        query.SetBlocking(false);
        query.fob(new MoveRequest { mpd = coy, mpl = part }).foa((reply, connection) =>
        {
            bool received = BaseResponse.SUCCESS(reply) && reply.ddc != null;
            if (received)
            {
                reply.ddc.Report.OwnedArmiesArray = reply.ddj;
                reply.ddc.Report.ldf();
                Current = reply.ddc;
            }
            if (done != null)
            {
                done(received);
            }
        });
    }
}
