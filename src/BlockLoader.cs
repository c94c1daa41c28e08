using System;
using Mineria.Data;
using ServiceHub.Model;

/// <summary>
/// Loads one map block from the server (the continent read command) and keeps it fresh: Load asks again
/// once the last reply is older than RefreshSeconds, or at once when forced.
/// </summary>
public sealed class BlockLoader : IDisposable
{
    /// <summary>
    /// A reply newer than this many seconds makes an unforced Load do nothing.
    /// </summary>
    private const double RefreshSeconds = 10d;
    /// <summary>
    /// MinValue makes the first Load always send a request.
    /// </summary>
    private DateTime _loaded = DateTime.MinValue;
    /// <summary>
    /// This is set while a request is in flight, so calls never overlap, not even forced ones.
    /// </summary>
    private bool _pending;
    private bool _disposed;

    public MapBlock Block { get; private set; }

    public static BlockLoader Create(Continent continent, int blockX, int blockY)
    {
        return new BlockLoader { Block = new MapBlock { Parent = continent, bve = blockX, bvf = blockY } };
    }

    public void AddMapCellsHandler(EventHandler<CollectionChangedEventArgs> handler)
    {
        Block.MapCells.CollectionChanged += handler;
    }

    public void RemoveMapCellsHandler(EventHandler<CollectionChangedEventArgs> handler)
    {
        Block.MapCells.CollectionChanged -= handler;
    }

    public void AddArmiesHandler(EventHandler<CollectionChangedEventArgs> handler)
    {
        Block.Armies.CollectionChanged += handler;
    }

    public void RemoveArmiesHandler(EventHandler<CollectionChangedEventArgs> handler)
    {
        Block.Armies.CollectionChanged -= handler;
    }

    /// <summary>
    /// Unforced calls are cheap to repeat. They only send once the last good reply is older than
    /// RefreshSeconds.
    /// </summary>
    public void Load(bool force)
    {
        if (_disposed || _pending || (!force && (DateTime.UtcNow - _loaded).TotalSeconds < RefreshSeconds))
            return;
        _pending = true;
        ServerRequest1001 command = new ServerRequest1001();
        command.SetBlocking(false);
        // The continent and block coordinates kept in Block are reused by every request.
        command.Send(new ReadRequest { ContinentID = Block.Parent.ID, BlockX = Block.bve, BlockY = Block.bvf }).SetCallback(_OnLoaded);
    }

    private void _OnLoaded(ReadResponse response, PropertyChange connection)
    {
        // Pending is cleared before the other checks, so a failed or late reply still lets the
        // next Load send.
        _pending = false;
        if (_disposed || !BaseResponse.SUCCESS(response))
            return;
        // Only a successful reply restarts the freshness window. After a failure the next Load
        // asks again at once.
        _loaded = DateTime.UtcNow;
        // A missing array counts as empty, so Assign removes every cell or army held.
        Block.MapCells.Assign(response.MapCells ?? new MapCell[0]);
        Block.Armies.Assign(response.Armies ?? new Army[0]);
    }

    /// <summary>
    /// This only marks the loader. Handlers stay attached, and a reply that arrives later is
    /// dropped.
    /// </summary>
    public void Dispose()
    {
        _disposed = true;
    }
}
