using UnityEngine;

namespace Mineria.SQL
{
    /// <summary>
    /// One tile of a TileMap: its image in the tile sheet, tint, offset from its grid place and scale.
    /// </summary>
    public sealed class Tile
    {
        public byte TileID;
        public Color Color = Color.white;
        public Vector2 Offset;
        public float Scale = 1.0f;

        public void Assign(Tile other)
        {
            TileID = other.TileID;
            Color = other.Color;
            Offset = other.Offset;
            Scale = other.Scale;
        }
    }
}
