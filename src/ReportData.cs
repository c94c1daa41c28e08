using Mineria.Data;
using ServiceHub.Model;

/// <summary>
/// The player's armies: OwnedArmiesArray as the server last sent them, Armies as the views watch them
/// (ReloadArmies brings them in line); its other members come with the jobs that use them.
/// </summary>
public sealed class ReportData : ObservableEntity
{
    public const string _MemberProperty_Reportoutput = "ReportOutput";
    public const string _MemberProperty_Reportselected = "ReportSelected";
    public const string _MemberProperty_Reportunreadcount = "ReportUnreadCount";

    /// <summary>The battle reports the player has not read.</summary>
    [Column("B")]
    public int ReportUnreadCount;

    [Column("A")]
    public Army[] OwnedArmiesArray;

    /// <summary>The player's battle reports, newest last.</summary>
    [Column("C")]
    public GuildHelpService[] Reports = new GuildHelpService[0];

    public ObservableList<Army> Armies { get; } = new ObservableList<Army>();

    /// <summary>The units out in the player's armies, and the room they take in the city.</summary>
    public long OwnedArmyUnitCount { get { long count = 0; foreach (Army army in Armies) count += Troop.CalculateUnitCount(army.Troops); return count; } }
    public long OwnedArmyUnitSpace { get { long space = 0; foreach (Army army in Armies) space += Troop.CalculateUnitSpace(army.Troops, PlayerState.Current.MainCity); return space; } }

    public void ReloadArmies()
    {
        Armies.Clear();
        Armies.AddRange(OwnedArmiesArray);
    }

    /// <summary>The player's armies out of the city.</summary>
    public System.Collections.Generic.IEnumerable<Army> ArmiesInDeployed
    {
        get { return Armies.ToArray(); }
    }

    /// <summary>Puts the army into the list, in place of the one with its id.</summary>
    public void PutArmy(Army army)
    {
        for (int i = 0; i < Armies.Count; i++)
        {
            if (Armies[i].ArmyID == army.ArmyID)
            {
                Armies[i] = army;
                return;
            }
        }
        Armies.Add(army);
    }

    public void UpdateArmyReport()
    {
        ReloadArmies();
    }

    /// <summary>Takes out the armies whose way home has ended.</summary>
    public void UpdateReportEvent()
    {
        foreach (Army army in Armies.ToArray())
        {
            if (army.State == ArmyState.Returning && army.ArrivalTime <= ServerClock.Now())
                Armies.Remove(army);
        }
    }

    /// <summary>The player's armies as the mini map follows them, and those of them out scouting (spies).</summary>
    public ObservableList<Army> ArmyStatuses { get { return Armies; } }
    public System.Collections.Generic.List<Army> Spies { get { return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(Armies, army => army.State == ArmyState.Scouting)); } }
}
