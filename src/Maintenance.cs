/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class Maintenance
{
    public static Maintenance Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string ghh;

    /// <summary>The hero's levels, from level 1 on.</summary>
    public LevelTable[] ghi;

    /// <summary>The talent indices of the PvP tree and of the monster tree, a row each.</summary>
    public int[][] ghk;
    public int[][] ghl;

    /// <summary>Each talent's levels, from level 0 on.</summary>
    public TalentLevelInfo[][] Talents;

    /// <summary>The hero's level at that experience: the last level it reaches, at least 1.</summary>
    public int GetLevel(long experience)
    {
        int level = 1;
        while (level < ghi.Length && ghi[level].Experience <= experience)
            level++;
        return level;
    }

    /// <summary>The experience a level starts at; past the last level, the last level's.</summary>
    public long GetLevelExperience(int level)
    {
        return ghi[System.Math.Clamp(level, 1, ghi.Length) - 1].Experience;
    }

    public LevelTable GetLevelInfo(long experience)
    {
        return ghi[GetLevel(experience) - 1];
    }

    public TalentLevelInfo GetTalentLevel(int talent, int level)
    {
        return Talents[talent][level];
    }

    /// <summary>The label of a talent's level: the level out of the talent's last.</summary>
    public string GetLevelLabel(int talent, int level)
    {
        return level + "/" + GetTalentMaxLevel(talent);
    }

    public int GetTalentMaxLevel(int talent)
    {
        return Talents[talent].Length - 1;
    }

    /// <summary>The talent points a talent costs up to that level.</summary>
    public int GetTalentCost(int talent, int level)
    {
        int points = 0;
        for (int i = 1; i <= level; i++)
            points += Talents[talent][i].Points;
        return points;
    }
}
