/// <summary>
/// The rules of a continent (Continent.cco); its other members come with the jobs that use them.
/// </summary>
public sealed class ContinentRules
{
    public bool CheckFactionWarTechnology;

    /// <summary>How faction-war technology levels are checked there (Server.Continent's constants).</summary>
    public int eyl;

    /// <summary>The continent's reward for referred players, claimed with bkh.</summary>
    public long eyt;
}
