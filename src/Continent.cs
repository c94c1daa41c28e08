using Mineria.Network;

/// <summary>
/// A continent (kingdom) of the world, as the session reply lists them in BundleOffer. Its code cce also
/// names the connection to its server; its other members come with the jobs that use them.
/// </summary>
public sealed class Continent
{
    [Column("A")]
    public string cce;

    /// <summary>The address of the continent's server, tried first; ccf holds the others.</summary>
    [Column("B")]
    public string ccg;

    [Column("C")]
    public string[] ccf;

    /// <summary>The address the client pings once the player is in.</summary>
    [Column("D")]
    public string ccu;

    [Column("E")]
    public bool IsSystem;

    [Column("F")]
    public bool IsTutorial;

    [Column("G")]
    public bool IsUnderMaintenance;

    [Column("H")]
    public bool IsNearMaintenance;

    /// <summary>
    /// The continent whose connection commands go out on: the one chosen with PropertyChange.pgx.
    /// </summary>
    public static Continent Current
    {
        get { return BundleOffer.Current == null || PropertyChange.pgp() == null ? null : BundleOffer.Current.kyt(PropertyChange.pgp().klb()); }
    }
}
