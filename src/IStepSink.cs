/// <summary>
/// Receives integer step numbers through a single OnStep callback method.
/// </summary>
public interface IStepSink {
    void OnStep(int step);
}
