namespace ServiceHub.View
{
    /// <summary>
    /// A progress bar that moves from Progress toward Target.
    /// </summary>
    public interface ILoadingProgress
    {
        float Progress { get; set; }
        float Target { get; set; }
    }
}
