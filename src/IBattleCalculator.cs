/// <summary>
/// Declares a calculation handle that extends IAsyncResult with Start and Complete, and a
/// grid-holding calculator that turns from, to and limit coordinates into a point list.
/// </summary>
public interface ICalculationHandle : System.IAsyncResult {
    void Start(int fromX, int fromY, int toX, int toY, int limitX, int limitY, IGrid grid, object state);
    void Complete();
}
public interface IBattleCalculator {
    IGrid GetGrid();
    void SetGrid(IGrid grid);
    System.Collections.Generic.List<Mineria.Data.Point> Calculate(int fromX, int fromY, int toX, int toY, int limitX, int limitY);
    /// <summary>
    /// The asynchronous form adds a state object and returns an IAsyncResult of the same type that
    /// EndCalculate accepts.
    /// </summary>
    System.IAsyncResult BeginCalculate(int fromX, int fromY, int toX, int toY, int limitX, int limitY, object state);
    System.Collections.Generic.List<Mineria.Data.Point> EndCalculate(System.IAsyncResult result);
}
