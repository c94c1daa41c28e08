using Mineria.Data;
using UnityEngine;

/// <summary>
/// Label object loaded from resources and shown with a text mesh.
/// </summary>
public sealed class FloatingLabel : DisposableObject
{
	/// <summary>
	/// Reference our game objects.
	/// </summary>
	private GameObject rootObject,
						secondaryObject;

	/// <summary>
	/// Reference the text mesh that shows the text.
	/// </summary>
	private TextMesh textMesh;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="parent">Parent.</param>
	public FloatingLabel( string name, Transform parent )
	{
		Initialize( name, parent );
	}

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="parent">Parent.</param>
	public FloatingLabel( Transform parent )
	{
		// Uses a fixed prefab name instead of a caller-supplied one.
		Initialize( MessageFactory.LookupString( 1648935918 ), parent );
	}

	public GameObject RootObject
	{
		get
		{
			return( rootObject );
		}
	}

	public GameObject SecondaryObject
	{
		get
		{
			return( secondaryObject );
		}
	}

	public string Text
	{
		get
		{
			return( textMesh.text );
		}
		set
		{
			textMesh.text = value;
		}
	}

	public Color TextColor
	{
		get
		{
			return( textMesh.color );
		}
		set
		{
			textMesh.color = value;
		}
	}

	private void Initialize( string name, Transform parent )
	{
		// make instance of our object
		rootObject = PrefabUtils.LoadInstance( name );
		// The instance is loaded and parented first, because the text mesh and secondary object
		// are looked up among its children.
		rootObject.transform.parent = parent;

		// set important variables
		textMesh = rootObject.GetChild<TextMesh>( MessageFactory.LookupString( 1648891560 ) );
		secondaryObject = rootObject.GetChild( MessageFactory.LookupString( 1648891531 ) );
	}

	protected override void _DisposeInternal()
	{
		// After disposal textMesh is null, so Text and TextColor can no longer be read or set.
		textMesh = null;
		secondaryObject = null;
		PrefabUtils.ReleaseObject<GameObject>( ref rootObject );
	}
}
