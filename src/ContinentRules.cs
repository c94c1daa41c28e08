/// <summary>
/// The rules of a continent (Continent.cco); its other members come with the jobs that use them.
/// </summary>
public sealed class ContinentRules
{
    public bool CheckFactionWarTechnology;

    /// <summary>How faction-war technology levels are checked there (Server.Continent's constants).</summary>
    public int eyl;

    /// <summary>The continent's reward for referred players, claimed with ClaimContinentRewardCommand.</summary>
    public long eyt;

    /// <summary>The level of the continent's shrine.</summary>
    public int eyu = 4;

    /// <summary>When the war's preparation ends (eyw) and when the war itself ends (eyx).</summary>
    public System.DateTime eyw, eyx;

    /// <summary>The guild's homeland region and the war's area, in regions; null for none.</summary>
    public Mineria.Data.PointF ezj;
    public Mineria.Data.Rectangle ezt;

    public bool HideTempleOnMiniMap;
    public bool IsGuildHomelandBorderDown;
    public bool IsElementResourceMode;
    public bool NoLake;
}
