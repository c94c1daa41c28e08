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
}
