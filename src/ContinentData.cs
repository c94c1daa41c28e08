/// <summary>
/// A guild (alliance) as lists and searches show it; its members come with the jobs that use them.
/// </summary>
public sealed class ContinentData
{
}
