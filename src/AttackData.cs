/// <summary>
/// Game data type; its members come with the jobs that use them.
/// </summary>
public sealed class AttackData
{
}
