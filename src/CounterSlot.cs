/// <summary>
/// Count is the only state, and Adjust never changes it.
/// </summary>
public sealed class CounterSlot : ICountable
{
    public int Count { get; set; }

    public void Adjust(long amount, int first, int second)
    {
    }
}
