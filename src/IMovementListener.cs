/// <summary>
/// Receives a sender, a long time and a fixed-point path as movement reports.
/// </summary>
public interface IMovementListener {
    void ReportMovement(object sender, long time, System.Collections.Generic.List<Mineria.Data.Fix64Point> path);
}
