using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The city and battle field's coordinates: a cell is CellWorldSize world units wide, and a cell (x, y) lies
/// at (x, 0, y) scaled by it.
/// </summary>
public static class CoordinateHelper
{
    /// <summary>The world size of one cell; ConfigData sets it from its ResourceMultiplier.</summary>
    public static float CellWorldSize = 0.15f;
    /// <summary>How far a character's feet sit below its model's origin.</summary>
    public const float CHAR_GROUND_Y = 0.1f;

    public static float CellSize { get { return CellWorldSize; } }

    public static Vector3 ToIso(Vector2 cell)
    {
        return new Vector3(cell.x * CellWorldSize, 0f, cell.y * CellWorldSize);
    }

    /// <summary>
    /// Adds a flat quad at height 0 from the corner to the corner plus the size, textured with the
    /// part of the texture that uv gives.
    /// </summary>
    public static void CreateRectZ(List<Vector3> vertices, List<Vector2> uv, List<int> triangles, Vector2 corner, Vector2 size, Rect part)
    {
        int first = vertices.Count;
        vertices.Add(new Vector3(corner.x, 0f, corner.y));
        vertices.Add(new Vector3(corner.x + size.x, 0f, corner.y));
        vertices.Add(new Vector3(corner.x, 0f, corner.y + size.y));
        vertices.Add(new Vector3(corner.x + size.x, 0f, corner.y + size.y));
        uv.Add(new Vector2(part.xMin, part.yMin));
        uv.Add(new Vector2(part.xMax, part.yMin));
        uv.Add(new Vector2(part.xMin, part.yMax));
        uv.Add(new Vector2(part.xMax, part.yMax));
        triangles.AddRange(new[] { first, first + 2, first + 1, first + 2, first + 3, first + 1 });
    }
}
