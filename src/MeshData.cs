/// <summary>
/// Holds the texture and geometry of a mesh
/// </summary>
public sealed class MeshData
{
	// The unique identifier of this mesh
	private string _identifier;

	// The texture to be displayed
	private UnityEngine.Texture2D _texture;

	// The vertices of this mesh
	private IOrderedCollection<UnityEngine.Vector3> _vertices;

	// The texture coordinates of this mesh
	private IOrderedCollection<UnityEngine.Vector2> _uvs;

	// The triangle indices of this mesh
	private IOrderedCollection<int> _triangles;

	/// <summary>
	/// Represents a function called when the index changes
	/// </summary>
	public delegate void IndexChangedHandler(MeshData sender, int index);

	/// <summary>
	/// Represents a function called when the texture changes
	/// </summary>
	public delegate void TextureChangedHandler(MeshData sender, UnityEngine.Texture2D previous, UnityEngine.Texture2D current);

	// Callbacks used when the index changes
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)] 
	private MeshData.IndexChangedHandler _indexChanged;

	// Callbacks used when the texture changes
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)] 
	private MeshData.TextureChangedHandler _textureChanged;

	// Stores the index of this mesh
	private int _index = -1;

	// Constructor
	public MeshData()
	{
		// A new GUID string per instance, so two meshes never share an identifier.
		_identifier = System.Guid.NewGuid().ToString();
	}

	// Gets the index of this mesh
	public int GetIndex()
	{
		return _index;
	}

	// Sets the index of this mesh
	public void SetIndex(int value)
	{
		// Handlers are not notified here; RaiseIndexChanged does that.
		_index = value;
	}

	// Gets the unique identifier of this mesh
	public string GetIdentifier()
	{
		return _identifier;
	}

	// Gets the texture of this mesh
	public UnityEngine.Texture2D GetTexture()
	{
		return _texture;
	}

	// Sets the texture of this mesh
	public void SetTexture(UnityEngine.Texture2D value)
	{
		// Unity overloads != for UnityEngine.Object, so a destroyed texture compares equal to
		// null.
		if (_texture != value)
		{
			var previous = _texture;
			_texture = value;
			if (_textureChanged != null)
			{
				// Handlers get both the old and the new texture and run only when the texture
				// actually changes.
				_textureChanged(this, previous, value);
			}
		}
	}

	// Gets the vertices of this mesh
	public IOrderedCollection<UnityEngine.Vector3> GetVertices()
	{
		return _vertices;
	}

	// Sets the vertices of this mesh
	public void SetVertices(IOrderedCollection<UnityEngine.Vector3> value)
	{
		_vertices = value;
	}

	// Gets the texture coordinates of this mesh
	public IOrderedCollection<UnityEngine.Vector2> GetUvs()
	{
		return _uvs;
	}

	// Sets the texture coordinates of this mesh
	public void SetUvs(IOrderedCollection<UnityEngine.Vector2> value)
	{
		_uvs = value;
	}

	// Gets the triangle indices of this mesh
	public IOrderedCollection<int> GetTriangles()
	{
		return _triangles;
	}

	// Sets the triangle indices of this mesh
	public void SetTriangles(IOrderedCollection<int> value)
	{
		_triangles = value;
	}

	// Registers a callback for when the index changes
	public void AddIndexChangedHandler(IndexChangedHandler callback)
	{
		IndexChangedHandler expected, actual;
		// Lock-free add: it retries when another thread changed the field between the read and the
		// exchange.
		do
		{
			expected = _indexChanged;
			// Combine builds a new delegate, so expected is never modified in place.
			actual = (System.Threading.Interlocked.CompareExchange(ref _indexChanged, System.Delegate.Combine(expected, callback) as IndexChangedHandler, expected));
		} while ((object)actual != (object)expected);
	}

	// Unregisters a callback for when the index changes
	public void RemoveIndexChangedHandler(IndexChangedHandler callback)
	{
		IndexChangedHandler expected, actual;
		do
		{
			expected = _indexChanged;
			// Removing an unregistered handler leaves the list as it was; removing the last one
			// leaves null.
			actual = (System.Threading.Interlocked.CompareExchange(ref _indexChanged, System.Delegate.Remove(expected, callback) as IndexChangedHandler, expected));
		} while ((object)actual != (object)expected);
	}

	// Registers a callback for when the texture changes
	public void AddTextureChangedHandler(TextureChangedHandler callback)
	{
		TextureChangedHandler expected, actual;
		do
		{
			expected = _textureChanged;
			actual = (System.Threading.Interlocked.CompareExchange(ref _textureChanged, System.Delegate.Combine(expected, callback) as TextureChangedHandler, expected));
		} while ((object)actual != (object)expected);
	}

	// Unregisters a callback for when the texture changes
	public void RemoveTextureChangedHandler(TextureChangedHandler callback)
	{
		TextureChangedHandler expected, actual;
		do
		{
			expected = _textureChanged;
			actual = (System.Threading.Interlocked.CompareExchange(ref _textureChanged, System.Delegate.Remove(expected, callback) as TextureChangedHandler, expected));
		} while ((object)actual != (object)expected);
	}

	// Executes the registered index callbacks
	public void RaiseIndexChanged(int index)
	{
		if (_indexChanged != null)
		{
			_indexChanged(this, index);
		}
	}

}
