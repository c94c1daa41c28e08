using System;

/// <summary>
/// A continent's arena as the server sends it: the cycle and day of its daily battles and the tournament of
/// the factions that have one today, with the end of its signup and of its fights.
/// </summary>
public sealed class Arena
{
    public int CycleId;
    public int DayId;
    public int[] TournamentFactions = new int[0];
    public DateTime TournamentSignupEnd;
    public DateTime TournamentEnd;

    public bool HasTournament(int faction)
    {
        return Array.IndexOf(TournamentFactions, faction) >= 0;
    }

    public bool IsTournamentSignupOpen(int faction)
    {
        return HasTournament(faction) && GetTournamentSignupTimeLeft(faction) > 0;
    }

    /// <summary>Seconds until the tournament's signup closes.</summary>
    public double GetTournamentSignupTimeLeft(int faction)
    {
        return (TournamentSignupEnd - DateTime.UtcNow).TotalSeconds;
    }

    public bool IsTournamentRunning(int faction)
    {
        return HasTournament(faction) && !IsTournamentSignupOpen(faction) && GetTournamentTimeLeft(faction) > 0;
    }

    /// <summary>Seconds until the tournament's fights end.</summary>
    public double GetTournamentTimeLeft(int faction)
    {
        return (TournamentEnd - DateTime.UtcNow).TotalSeconds;
    }
}
