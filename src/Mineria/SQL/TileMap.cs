/*
 * Keeps a Width by Height array of tile settings and mirrors it into child sprites under
 * TileObject. The constructor creates the empty array and the parent object. After Tiles changes,
 * UpdateTileMap must be called to create, refresh or remove the sprites, and disposing destroys
 * TileObject along with its children.
 */
using UnityEngine;

namespace Mineria.SQL
{
    /// <summary>
    /// A grid of Width by Height tiles drawn from a sheet of tiles (columns by rows images); each tile
    /// shows as a sprite named after its image, placed on the grid centred on TileObject.
    /// </summary>
    public sealed class TileMap : Mineria.Data.DisposableObject
    {
        public readonly Tile[,] Tiles;
        public readonly int Width;
        public readonly int Height;
        public readonly GameObject TileObject;
        /// <summary>
        /// Spacing in local units between neighbouring grid places.
        /// </summary>
        private readonly int tileWidth, tileHeight;

        public TileMap(Transform parent, Material material, int sheetColumns, int sheetRows, int width, int height, int tileWidth, int tileHeight)
        {
            Width = width;
            Height = height;
            this.tileWidth = tileWidth;
            this.tileHeight = tileHeight;
            // Every cell starts null, so nothing shows until a Tile is assigned and UpdateTileMap
            // runs.
            Tiles = new Tile[width, height];
            TileObject = new GameObject("TileMap");
            TileObject.transform.parent = parent;
        }

        /// <summary>Shows the tiles as they are now.</summary>
        public void UpdateTileMap()
        {
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    // A sprite is found again only by this name, so renaming children breaks
                    // refresh and removal.
                    string name = string.Format("Tile {0},{1}", x, y);
                    Transform shown = TileObject.transform.Find(name);
                    if (Tiles[x, y] == null)
                    {
                        if (shown != null)
                            Object.Destroy(shown.gameObject);
                        continue;
                    }
                    if (shown == null)
                    {
                        shown = new GameObject(name, typeof(UISprite)).transform;
                        shown.parent = TileObject.transform;
                    }
                    UISprite sprite = shown.GetComponent<UISprite>();
                    sprite.spriteName = "Tile" + Tiles[x, y].TileID;
                    sprite.color = Tiles[x, y].Color;
                    // Width/2 is integer division: with Width 5, x 0 sits at -2 tiles and x 2 at
                    // 0; with Width 4, x 2 sits at 0.
                    shown.localPosition = new Vector3((x - Width / 2) * tileWidth + Tiles[x, y].Offset.x, (y - Height / 2) * tileHeight + Tiles[x, y].Offset.y, 0f);
                    shown.localScale = Vector3.one * Tiles[x, y].Scale;
                }
            }
        }

        protected override void _DisposeInternal()
        {
            Object.Destroy(TileObject);
        }
    }
}
