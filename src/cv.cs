/// <summary>
/// The second part of a DataResponse; its members come with the jobs that use them.
/// </summary>
public sealed class cv
{
}
