/// <summary>
/// A target chosen by an ITargetResolver; its members come with the jobs that use them.
/// </summary>
public sealed class TargetInfo
{
}
