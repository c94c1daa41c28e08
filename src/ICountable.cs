/// <summary>
/// Count can be read and set; Adjust takes a time, an amount and a limit.
/// </summary>
public interface ICountable {
    int Count { get; set; }
    void Adjust(long time, int amount, int limit);
}
