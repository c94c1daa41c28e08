using Mineria.Data;
using ServiceHub.Model;

/// <summary>
/// The player's armies: OwnedArmiesArray as the server last sent them, Armies as the views watch them
/// (ldf brings them in line); its other members come with the jobs that use them.
/// </summary>
public sealed class ReportData
{
    [Column("A")]
    public Army[] OwnedArmiesArray;

    public ObservableList<Army> Armies { get; } = new ObservableList<Army>();

    public void ldf()
    {
        Armies.Clear();
        Armies.AddRange(OwnedArmiesArray);
    }

    /// <summary>The player's armies out of the city.</summary>
    public System.Collections.Generic.IEnumerable<Army> ArmiesInDeployed
    {
        get { return Armies.ToArray(); }
    }

    public void UpdateArmyReport()
    {
        ldf();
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
}
