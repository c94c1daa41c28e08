using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mineria.Data;

/// <summary>
/// Finds the shortest path over the open cells of a grid, moving to the eight neighbours; a
/// diagonal step needs both cells beside it open. A path stops once it is closer than limitX and
/// limitY to the goal; it leaves out the start and is null when no cell near the goal is reached.
/// </summary>
public sealed class PathCalculator : IBattleCalculator
{
    private IGrid grid;

    public IGrid GetGrid()
    {
        return grid;
    }

    public void SetGrid(IGrid grid)
    {
        this.grid = grid;
    }

    public List<Point> Calculate(int fromX, int fromY, int toX, int toY, int limitX, int limitY)
    {
        int width = grid.GetWidth();
        int[] previous = new int[width * grid.GetHeight()];
        Array.Fill(previous, -1);
        Queue<int> open = new Queue<int>();
        int start = fromY * width + fromX;
        previous[start] = start;
        open.Enqueue(start);
        while (open.Count > 0)
        {
            int cell = open.Dequeue();
            int x = cell % width, y = cell / width;
            if (Math.Abs(x - toX) < limitX && Math.Abs(y - toY) < limitY)
            {
                List<Point> path = new List<Point>();
                for (; cell != start; cell = previous[cell])
                {
                    path.Insert(0, new Point(cell % width, cell / width));
                }
                return path;
            }
            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    if (grid.GetCell(x + dx, y + dy) && previous[cell + dy * width + dx] < 0 && (dx == 0 || dy == 0 || grid.GetCell(x + dx, y) && grid.GetCell(x, y + dy)))
                    {
                        previous[cell + dy * width + dx] = cell;
                        open.Enqueue(cell + dy * width + dx);
                    }
                }
            }
        }
        return null;
    }

    public IAsyncResult BeginCalculate(int fromX, int fromY, int toX, int toY, int limitX, int limitY, object state)
    {
        Task<List<Point>> task = new Task<List<Point>>(s => Calculate(fromX, fromY, toX, toY, limitX, limitY), state);
        task.RunSynchronously();
        return task;
    }

    public List<Point> EndCalculate(IAsyncResult result)
    {
        return ((Task<List<Point>>)result).Result;
    }
}
