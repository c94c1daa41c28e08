using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using ServiceHub.Model;


/// <summary>
/// The map's source data.
/// </summary>
public sealed class MapTerrainData
{
    /// <summary>
    /// Map width in cells.
    /// </summary>
    public int Width;

    /// <summary>
    /// Map height in cells.
    /// </summary>
    public int Height;

    /// <summary>
    /// Tile values of the cells.
    /// </summary>
    public byte[][] Tiles;

    /// <summary>
    /// Singleton object.
    /// </summary>
    private static MapTerrainData s_instance;

    public MapTerrainData()
    {
    }

    /// <summary>
    /// Loads the map file.
    /// </summary>
    private static MapTerrainData Load()
    {
        // Layout: two 4-byte header ints, each passed through ByteOrder.FromBigEndian, then Width rows of
        // Height bytes. A truncated stream gives short rows rather than an exception.
        MapTerrainData data;
        int column;
        BinaryReader reader;
        TextAsset asset = Resources.Load(MessageFactory.LookupString(1648981197)) as TextAsset;
        MemoryStream stream = new MemoryStream(asset.bytes);
        CompressionStream inflater = new CompressionStream(stream, CompressionMode.Decompress);
        reader = new BinaryReader(inflater);
        data = new MapTerrainData();
        data.Width = ByteOrder.FromBigEndian(BitConverter.ToInt32(reader.ReadBytes(4), 0));
        data.Height = ByteOrder.FromBigEndian(BitConverter.ToInt32(reader.ReadBytes(4), 0));
        data.Tiles = new byte[data.Width][];
        for (column = 0; column < data.Width; column++)
        {
            data.Tiles[column] = reader.ReadBytes(data.Height);
        }

        return data;
    }

    public static MapTerrainData Instance
    {
        get
        {
            // Loaded on first access and kept for the rest of the run.
            if (s_instance == null)
            {
                s_instance = Load();
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Extracts the cells of a map block from the source map.
    /// </summary>
    /// <param name="block">The map block.</param>
    /// <returns>Map cells of the block.</returns>
    public List<MapCell> CreateCells(MapBlock block)
    {
        int row, column, blocksWide;
        MapObjectData objectData;
        int cellX, cellY;
        MapCell cell;
        List<MapCell> cells = new List<MapCell>();
        // Returns an empty list when the block has no parent.
        if (block.Parent != null)
        {
            // The map is cut into 32x32 source blocks. Cells beyond the last full block are never
            // used. A dimension under 32 makes the modulo below divide by zero.
            blocksWide = Width / 32;
            int blockIndex;
            byte tile;
            int blocksHigh = Height / 32;
            // Block coordinates plus Parent.cci wrap around the block count. Width 256 and Height
            // 128 give 32 blocks. bve 2, bvf 3 and cci 10 give index 21, so source x block 5 and
            // y block 1.
            blockIndex = (block.bve * blocksHigh + block.bvf + block.Parent.cci) % (blocksWide * blocksHigh);
            int sourceRow = blockIndex / blocksHigh;
            int sourceColumn = blockIndex % blocksHigh;

            for (row = 0; row < 32; row++)
            {
                for (column = 0; column < 32; column++)
                {
                    tile = Tiles[sourceRow * 32 + row][sourceColumn * 32 + column];
                    // Tile values of 10 and below produce no cell.
                    if (tile > 10)
                    {
                        cellX = block.bve * 32 + row;
                        cellY = block.bvf * 32 + column;
                        if (!block.Parent.HasLandmark(cellX, cellY))
                        {
                            objectData = SeasonPass.Current.GetObjectForTile(tile);
                            // Type 2 objects are skipped entirely when cco has NoLake set.
                            if (block.Parent.cco != null && block.Parent.cco.NoLake && objectData.typeId == 2)
                            {
                                continue;
                            }

                            // Type 2 is also dropped where IsNearEdge(cellX, cellY, 10) holds. Other
                            // types are unaffected.
                            if (!block.Parent.IsNearEdge(cellX, cellY, 10) || objectData.typeId != 2)
                            {
                                cell = MapCell.Create(objectData.typeId, cellX, cellY, objectData.tier, block.Parent.Code);
                                cell.MapCellID = cell.MapCellID + MessageFactory.LookupString(1648981246);
                                cells.Add(cell);
                            }
                        }
                    }
                }
            }
        }

        return cells;
    }
}
