/// <summary>
/// Count is overloaded as getter and setter; Adjust takes a time, an amount and a limit.
/// </summary>
public interface ICountable {
    int Count();
    void Count(int value);
    void Adjust(long time, int amount, int limit);
}
