/*
 * Keeps four resource values and pushes each change into an animated counter that is looked up by
 * name under the root. Each setter stores the value first and then updates the display, so a
 * getter returns the last value set even when it is shown as unknown. At construction the root is
 * registered with SafeAreaManager under this type's full name, and dispose unregisters by that
 * same name, which every instance shares.
 */
using Mineria.Data;
using Mineria.GUI;
using ServiceHub.GUI.Control;
using UnityEngine;

/// <summary>
/// Panel of animated resource counters.
/// </summary>
public sealed class ResourceCounterPanel : DisposableObject
{
	private long primaryValue;
	private long secondaryValue;
	private long tertiaryValue;
	private long numberValue;

	private ResourceAnimation numberAnimation;
	private ResourceAnimation primaryAnimation;
	private ResourceAnimation secondaryAnimation;
	private ResourceAnimation tertiaryAnimation;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="root">Root object of the panel.</param>
	public ResourceCounterPanel( GameObject root )
	{
		primaryAnimation = root.GetChild<ResourceAnimation>( MessageFactory.LookupString( 1648915769 ) );
		secondaryAnimation = root.GetChild<ResourceAnimation>( MessageFactory.LookupString( 1648915665 ) );
		tertiaryAnimation = root.GetChild<ResourceAnimation>( MessageFactory.LookupString( 1648915679 ) );
		numberAnimation = root.GetChild<ResourceAnimation>( MessageFactory.LookupString( 1648915951 ) );
		SafeAreaManager.RegisterObject( root, GetType().FullName, SafeAreaManager.SafeAreaEdge.Left, 8 );
	}

	public long PrimaryValue
	{
		get
		{
			return( primaryValue );
		}
		set
		{
			primaryValue = value;
			primaryAnimation.UpdateResource( primaryValue, primaryValue, 0.5f );
		}
	}

	public long SecondaryValue
	{
		get
		{
			return( secondaryValue );
		}
		set
		{
			secondaryValue = value;
			secondaryAnimation.UpdateResource( secondaryValue, secondaryValue, 0.5f );
		}
	}

	/// <summary>
	/// A negative value shows an unknown number.
	/// </summary>
	public long TertiaryValue
	{
		get
		{
			return( tertiaryValue );
		}
		set
		{
			tertiaryValue = value;
			// Any negative value shows the unknown state instead of a count.
			if( tertiaryValue < 0 )
			{
				tertiaryAnimation.SetUnknownNumber();
			}
			else
			{
				tertiaryAnimation.UpdateResource( tertiaryValue, tertiaryValue, 0.5f );
			}
		}
	}

	/// <summary>
	/// A negative value shows an unknown number; in compact mode the value is shown through the rally time table.
	/// </summary>
	public long NumberValue
	{
		get
		{
			return( numberValue );
		}
		set
		{
			numberValue = value;
			// The value is stored even when this counter was not found.
			if( numberAnimation != null )
			{
				if( numberValue < 0 )
				{
					numberAnimation.SetUnknownNumber();
				}
				else if( IsCompact )
				{
					// In compact mode the value is mapped through RallyTimeTable by
					// InterpolateTable and set as formatted text instead of animated.
					numberAnimation.SetNumber( string.Format( MessageFactory.LookupString( 1648891486 ), ConfigData.InterpolateTable( ConfigData.Current.RallyTimeTable, numberValue ) ) );
				}
				else
				{
					numberAnimation.UpdateResource( numberValue, numberValue, 0.5f );
				}
			}
		}
	}

	public bool IsVisible
	{
		get
		{
			return( numberAnimation.gameObject.activeSelf );
		}
		set
		{
			numberAnimation.gameObject.SetActive( value );
		}
	}

	/// <summary>
	/// Changing this alone does not redraw anything; set NumberValue again afterwards to apply it.
	/// </summary>
	public bool IsCompact { get; set; }

	protected override void _DisposeInternal()
	{
		// Removes every object registered under this type's full name.
		SafeAreaManager.UnregisterObjects( GetType().FullName );
	}
}
