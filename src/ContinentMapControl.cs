/*
 * Draws a continent as a minimap: a grid of 128-unit section tiles inside a masked widget, with
 * landmark icons, border sprites and markers on top. SetContinent stores the continent and calls
 * Rebuild. Rebuild clears earlier markers and borders, fills the tile map through UpdateTile,
 * places each landmark once, and adds outlines, a second tile map for the player's guild homeland,
 * faction or guild borders and point markers. It then refreshes the zoom-2 markers. ApplyScale and
 * SetZoomLevel change what is shown without a rebuild, while HighlightTileAt, ClearHighlight and
 * OnTileClicked hit-test the same tile layout. Many methods read section counts from the
 * continent, so a continent must be set before they run.
 */
using Mineria;
using Mineria.Data;
using Mineria.GUI;
using Mineria.SQL;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed partial class ContinentMapControl : UIControl
{
	public ContinentMapControl( GameObject aGameObject, Material aMaterial )
		: base( "MapObject", aGameObject )
	{
		this.mMarkers = new List<MapMarker>();
		this.mBorderSprites = new List<GameObject>();
		this.mComplexMarkers = new Dictionary<string, MapMarker>();
		this.mMapMask = this.UIObject.GetChild<UIWidget>( "MapMask" );
		this.mTileMaterial = aMaterial;

		// Bounds for the clamp in ApplyScale; SetMaxScale and SetMinScale change them later.
		this.mMaxScale = 4.0f;
		this.mMinScale = 0.5f;

		// Icons for the five landmark kinds are created once under the mask; Rebuild hides them
		// all and PlaceLandmark shows the ones the continent has.
		this.mShrineIcon = PrefabUtils.AddPrefabChild( MapObjectData.FindByTypeAndSubType( 8, 4 ).MiniMapIconForCurrentVersion, this.mMapMask.gameObject );
		this.mTempleIcon = PrefabUtils.AddPrefabChild( MapObjectData.FindByTypeAndSubType( 8, 3 ).MiniMapIconForCurrentVersion, this.mMapMask.gameObject );
		this.mHideoutIcon = PrefabUtils.AddPrefabChild( MapObjectData.FindByTypeAndSubType( 8, 3 ).MiniMapIconForCurrentVersion, this.mMapMask.gameObject );
		this.mMercenaryCampIcon = PrefabUtils.AddPrefabChild( MapObjectData.FindByTypeAndSubType( 8, 3 ).MiniMapIconForCurrentVersion, this.mMapMask.gameObject );
		this.mFortIcon = PrefabUtils.AddPrefabChild( MapObjectData.FindByTypeAndSubType( 8, 3 ).MiniMapIconForCurrentVersion, this.mMapMask.gameObject );

		// The zoom field starts at 0, so this counts as a change and RefreshMarkers runs; at zoom
		// 1 it only empties the complex-marker dictionary, so no continent is needed yet.
		this.SetZoomLevel( 1 );
	}

	public Continent GetContinent()
	{
		return this.mContinent;
	}
	/// <summary>
	/// When cco is present, replaces the shrine icon with one looked up by cco.eyu and reads the
	/// guild overlay flag from the saved ShowEnemyGuilds preference, but only while the continent
	/// is under guild war. It then rebuilds everything. When cco is null the icon and the overlay
	/// flag keep their earlier values. Rebuild reads section counts from the continent, so
	/// aContinent is expected to be non-null.
	/// </summary>
	public void SetContinent( Continent aContinent )
	{
		this.mContinent = aContinent;

		if ( this.mContinent != null && this.mContinent.cco != null )
		{
			// The old icon is released before its replacement is added, so only one shrine icon
			// stays under the mask.
			PrefabUtils.ReleaseObject( ref this.mShrineIcon );
			this.mShrineIcon = PrefabUtils.AddPrefabChild( MapObjectData.FindByTypeAndSubType( 8, this.mContinent.cco.eyu ).MiniMapIconForCurrentVersion, this.mMapMask.gameObject );

			if ( this.mContinent.IsUnderGuildWar )
			{
				this.mShowGuildOverlay = (PlayerPrefs.GetInt( "ShowEnemyGuilds", 0 ) == 1);
			}
			else
			{
				this.mShowGuildOverlay = false;
			}
		}

		this.Rebuild();
	}

	public int GetZoomLevel()
	{
		return this.mZoomLevel;
	}
	/// <summary>
	/// Only a change does any work. At zoom 2 RefreshMarkers creates per-complex markers for
	/// on-screen sections; at any other level it disposes them.
	/// </summary>
	public void SetZoomLevel( int aZoomLevel )
	{
		if ( this.mZoomLevel != aZoomLevel )
		{
			this.mZoomLevel = aZoomLevel;
			this.RefreshMarkers( true );
		}
	}

	/// <summary>
	/// Every border sprite takes its image from here, so all borders turn red together when the
	/// guild homeland border is down during guild war.
	/// </summary>
	private string GetBorderSpritePath()
	{
		string lFilePath;

		if ( this.mContinent != null && this.mContinent.IsUnderGuildWar && this.mContinent.cco != null && this.mContinent.cco.IsGuildHomelandBorderDown )
		{
			lFilePath = "Outlines/BorderRed.png";
		}
		else
		{
			lFilePath = "Outlines/ContestedBorder.png";
		}

		return lFilePath;
	}

	public bool IsGuildOverlayShown()
	{
		return this.mShowGuildOverlay;
	}
	/// <summary>
	/// Saves the choice and recolours only tiles that already exist, because UpdateTile picks
	/// overlay colours through IsGuildOverlayShown. The capital tile map, outlines and markers are
	/// not redone here, and mTileMap must already have been built by Rebuild.
	/// </summary>
	public void SetGuildOverlay( bool aOn )
	{
		if ( this.mShowGuildOverlay != aOn )
		{
			this.mShowGuildOverlay = aOn;
			PlayerPrefs.SetInt( "ShowEnemyGuilds", (this.mShowGuildOverlay) ? 1 : 0 );

			for ( int x = 0; x < this.GetWidthInSections(); ++x )
			{
				for ( int y = 0; y < this.GetHeightInSections(); ++y )
				{
					if ( this.mTileMap.Tiles[ x, y ] != null )
					{
						this.mTileMap.Tiles[ x, y ] = this.UpdateTile( this.mTileMap.Tiles[ x, y ], this.GetCell( x, y ) );
					}
				}
			}

			// A single UpdateTileMap after the loop pushes all changed tiles at once.
			this.mTileMap.UpdateTileMap();
		}
	}

	public int GetWidthInSections()
	{
		return this.GetContinent().ContinentSectionWidth;
	}
	public int GetHeightInSections()
	{
		return this.GetContinent().ContinentSectionHeight;
	}
	/// <summary>
	/// Equals the horizontal extent of a width-by-height grid of 128-unit sections turned 45
	/// degrees, at the mask's current scale, since 128/√2 is 64·√2. For a 10 by 10 continent at
	/// scale 1 this is 20 × 64 × 1.414 ≈ 1810.
	/// </summary>
	public float GetMapPixelWidth()
	{
		return (this.GetWidthInSections() + this.GetHeightInSections()) * 64 * Mathf.Sqrt( 2.0f ) * this.mMapMask.transform.localScale.x;
	}
	/// <summary>
	/// Follows the control's vertical scale: with a y scale of 0.5, the 1810 width above gives a
	/// height of about 905.
	/// </summary>
	public float GetMapPixelHeight()
	{
		return this.GetMapPixelWidth() * this.UIObject.transform.localScale.y;
	}

	public float GetMaxScale()
	{
		return this.mMaxScale;
	}
	/// <summary>
	/// Re-applies the current scale so that it falls inside the new limit at once; ApplyScale
	/// clamps again against both bounds.
	/// </summary>
	public void SetMaxScale( float aValue )
	{
		this.mMaxScale = aValue;
		this.ApplyScale( Mathf.Min( this.mMaxScale, this.GetCurrentScale() ) );
	}
	public float GetMinScale()
	{
		return this.mMinScale;
	}
	public void SetMinScale( float aValue )
	{
		this.mMinScale = aValue;
		this.ApplyScale( Mathf.Max( this.mMinScale, this.GetCurrentScale() ) );
	}
	/// <summary>
	/// The mask is scaled uniformly, so its x scale stands for the scale of the whole map.
	/// </summary>
	public float GetCurrentScale()
	{
		return this.mMapMask.transform.localScale.x;
	}
	/// <summary>
	/// Clamps and applies the uniform scale, then updates every plain marker's position and its
	/// visibility by minimum zoom level. At zoom 2 it also resizes the zoom-2 markers: at scale 2
	/// with a maximum of 4 they get 2 / 4 × 1.5 = 0.75. RefreshMarkers(true) then repositions the
	/// complex markers, whose on-screen culling depends on the new scale.
	/// </summary>
	public void ApplyScale( float aScale )
	{
		this.mMapMask.transform.localScale = Vector3.one * Mathf.Clamp( aScale, this.mMinScale, this.mMaxScale );

		if ( this.mMarkers != null )
		{
			for ( int i = 0; i < this.mMarkers.Count; ++i )
			{
				this.mMarkers[ i ].UpdatePosition();
				// A marker shows only when its level from GetMinZoomLevel() is at or below the current zoom.
				// Outlines set level 1 or 2.
				this.mMarkers[ i ].UIObject.SetActive( this.mMarkers[ i ].GetMinZoomLevel() <= this.GetZoomLevel() );

				if ( this.GetZoomLevel() == 2 && this.mMarkers[ i ].GetMinZoomLevel() == 2 )
				{
					this.mMarkers[ i ].SetScale( (this.GetCurrentScale() / this.GetMaxScale()) * 1.5f );
				}
			}
		}

		this.RefreshMarkers( true );
	}

	/// <summary>
	/// Returns false when the continent or cco is absent; Rebuild uses the result to keep the
	/// shrine icon hidden.
	/// </summary>
	private bool IsTempleHiddenOnMiniMap()
	{
		bool flag = false;

		if ( this.mContinent != null && this.mContinent.cco != null )
		{
			flag = this.mContinent.cco.HideTempleOnMiniMap;
		}

		return flag;
	}

	/// <summary>
	/// Deactivates the markers without disposing them, so a later ApplyScale or
	/// RefreshMarkers(true) shows them again by zoom level.
	/// </summary>
	public void HideAllMarkers()
	{
		for ( int i = 0; i < this.mMarkers.Count; ++i )
		{
			this.mMarkers[ i ].UIObject.SetActive( false );
		}

		foreach ( MapMarker mapObject in this.mComplexMarkers.Values )
		{
			mapObject.UIObject.SetActive( false );
		}
	}
	/// <summary>
	/// Enlarges by 10 percent the first visible tile whose box contains the point. A box starts at
	/// (x − Width/2) × 128 plus the tile Offset, using integer division, so for Width 5 column 0
	/// starts at −256. Enlarged landmark tiles widen the box. With Scale 1.55 and Offset 64, column
	/// 3 of a width-10 map starts at −192, moves left by 128 × 0.55 to −262.4 and grows to 128 ×
	/// 2.1 = 268.8 wide. ClearHighlight divides the same factor back out, so pair each call with
	/// ClearHighlight.
	/// </summary>
	public void HighlightTileAt( Vector2 aWorldMapPoint )
	{
		for ( int x = 0; x < this.GetWidthInSections(); ++x )
		{
			for ( int y = 0; y < this.GetHeightInSections(); ++y )
			{
				if ( this.IsSectionVisible( x, y ) && this.mTileMap.Tiles[ x, y ] != null )
				{
					float lOffsetX = (((x - (this.mTileMap.Width / 2)) * 128) + this.mTileMap.Tiles[ x, y ].Offset.x);
					float lOffsetY = (((y - (this.mTileMap.Height / 2)) * 128) + this.mTileMap.Tiles[ x, y ].Offset.y);

					var lBounds = new Rect( lOffsetX, lOffsetY, 128, 128 );

					if ( this.mTileMap.Tiles[ x, y ].Scale != 1.0f )
					{
						lBounds.x += lBounds.width * (1.0f - this.mTileMap.Tiles[ x, y ].Scale);
						lBounds.y += lBounds.height * (1.0f - this.mTileMap.Tiles[ x, y ].Scale);
						lBounds.width *= 1.0f + (this.mTileMap.Tiles[ x, y ].Scale - 1.0f) * 2.0f;
						lBounds.height *= 1.0f + (this.mTileMap.Tiles[ x, y ].Scale - 1.0f) * 2.0f;
					}

					if ( lBounds.Contains( aWorldMapPoint ) )
					{
						// The tile is kept so that ClearHighlight can undo exactly this scale
						// change.
						this.mHighlightedTile = this.mTileMap.Tiles[ x, y ];
						this.mHighlightedTile.Scale *= 1.1f;
						this.mTileMap.UpdateTileMap();

						return;
					}
				}
			}
		}
	}
	/// <summary>
	/// Uses the same hit test as HighlightTileAt. An arena cell that is disabled or not open shows
	/// a message and stops. A closed arena where the player's level lies between coo and cop stops
	/// without any message. Any other hit centres the main scene on the section.
	/// </summary>
	public void OnTileClicked( Vector2 aWorldMapPoint )
	{
		for ( int x = 0; x < this.GetWidthInSections(); ++x )
		{
			for ( int y = 0; y < this.GetHeightInSections(); ++y )
			{
				if ( this.IsSectionVisible( x, y ) && this.mTileMap.Tiles[ x, y ] != null )
				{
					float lOffsetX = (((x - (this.mTileMap.Width / 2)) * 128) + this.mTileMap.Tiles[ x, y ].Offset.x);
					float lOffsetY = (((y - (this.mTileMap.Height / 2)) * 128) + this.mTileMap.Tiles[ x, y ].Offset.y);

					var lBounds = new Rect( lOffsetX, lOffsetY, 128, 128 );

					if ( this.mTileMap.Tiles[ x, y ].Scale != 1.0f )
					{
						lBounds.x += lBounds.width * (1.0f - this.mTileMap.Tiles[ x, y ].Scale);
						lBounds.y += lBounds.height * (1.0f - this.mTileMap.Tiles[ x, y ].Scale);
						lBounds.width *= 1.0f + (this.mTileMap.Tiles[ x, y ].Scale - 1.0f) * 2.0f;
						lBounds.height *= 1.0f + (this.mTileMap.Tiles[ x, y ].Scale - 1.0f) * 2.0f;
					}

					if ( lBounds.Contains( aWorldMapPoint ) )
					{
						MapCell2 lCell = this.GetCell( x, y );

						if ( lCell.IsArena )
						{
							if ( !lCell.IsArenaEnabled )
							{
								MessageBox2.ShowUntilTapped( Localization.Get( "ArenaDisabledPopupMessage" ) );
								return;
							}
                            else if ( !lCell.IsArenaOpen ) 
                            {
								if ( PlayerState.Current.Level > lCell.cop )
                                {
									MessageBox2.ShowUntilTapped( Localization.Get( "GenericArenaClosedMaxLevelMessage" ) );
                                }
								else if (PlayerState.Current.Level < lCell.coo) 
                                {
									MessageBox2.ShowUntilTapped( Localization.Get( MessageFactory.LookupString( 1648936290 ) ) );
                                }

								return;
                            }
						}

						// Multiplying section indices by SectionWidth and SectionHeight gives map
						// coordinates, so the centre passed to CenterOn is in map units.
						Rectangle lRect = this.GetContinent().GetSectionRectangle( x, y ).Scale( this.GetContinent().SectionWidth, this.GetContinent().SectionHeight );

						if ( lRect != null )
						{
							ServiceHub.Scene.MainScene.CenterOn( this.mContinent, new Vector2( (float)lRect.Center.X, (float)lRect.Center.Y ) );
						}

						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Undoes the 1.1 enlargement made by HighlightTileAt; with no highlighted tile it does
	/// nothing.
	/// </summary>
	public void ClearHighlight()
	{
		if ( this.mHighlightedTile != null )
		{
			this.mHighlightedTile.Scale /= 1.1f;
			this.mTileMap.UpdateTileMap();

			this.mHighlightedTile = null;
		}
	}

	/// <summary>
	/// At zoom 2 with a current UICamera, keeps one marker per ComplexMapCellID for sections on
	/// screen. Each section's centre in mask space is (x − Width/2) × 128 + 64 plus the tile
	/// Offset. That point is turned into world and then screen coordinates and tested against the
	/// screen size. Markers of sections off screen are disposed. With aUpdatePosition false, only
	/// newly created markers are repositioned.
	/// </summary>
	public void RefreshMarkers( bool aUpdatePosition )
	{
		if ( this.GetZoomLevel() == 2 && UICamera.currentCamera != null )
		{
			int lWidth = Screen.width;
			int lHeight = Screen.height;

			Rectangle lTemple = this.GetContinent().GetTemple();
			Rectangle lHideout = this.GetContinent().GetHideout();
			Rectangle lMercenaryCamp = this.GetContinent().GetMercenaryCamp();
			Rectangle lFort = this.GetContinent().GetFort();
			Rectangle lShrine = this.GetContinent().GetShrine();

			for ( int x = 0; x < this.GetWidthInSections(); ++x )
			{
				for ( int y = 0; y < this.GetHeightInSections(); ++y )
				{
					var lWorldPos = new Vector3( (x - (this.mTileMap.Width / 2)) * 128 + 64, (y - (this.mTileMap.Height / 2)) * 128 + 64, 0 );

					if ( this.mTileMap.Tiles[ x, y ] != null )
					{
						lWorldPos += new Vector3( this.mTileMap.Tiles[ x, y ].Offset.x, this.mTileMap.Tiles[ x, y ].Offset.y, 0 );
					}

					lWorldPos = this.mMapMask.transform.TransformPoint( lWorldPos );
					lWorldPos = UICamera.currentCamera.WorldToScreenPoint( lWorldPos );

					MapCell2 lCell = this.GetCell( x, y );

					if ( lCell != null )
					{
						if ( 0 <= lWorldPos.x && lWorldPos.x < lWidth &&
							0 <= lWorldPos.y && lWorldPos.y < lHeight )
						{
							bool lIsNew = false;
							MapMarker lMapObject = null;

							// Sections that share a ComplexMapCellID share one marker, so only the
							// first on-screen section with that ID creates it.
							if ( this.mComplexMarkers.ContainsKey( lCell.ComplexMapCellID ) )
							{
								lMapObject = this.mComplexMarkers[ lCell.ComplexMapCellID ];
							}
							else
							{
								// New markers sit at the section's centre in map units with scale
								// 1, and are kept outside mMarkers, so ApplyScale's plain-marker
								// loop and AddMarker's list never see them.
								lMapObject = this.CreateMarker( "ComplexTempleObject", ( Vector2 )this.GetContinent().GetSectionRectangle( x, y ).Scale( this.GetContinent().SectionWidth, this.GetContinent().SectionHeight ).Center, 1.0f );

								// Inside a landmark the region is the landmark's anchor cell, at
								// its rectangle's X and Y, checked in the order temple, hideout,
								// fort, mercenary camp, shrine; every other section uses its own
								// cell.
								if ( lTemple.Contains( x, y ) )
								{
									lMapObject.SetRegion( this.GetCell( ( int )lTemple.X, ( int )lTemple.Y ) );
								}
								else if ( lHideout.Contains( x, y ) )
								{
									lMapObject.SetRegion( this.GetCell( ( int )lHideout.X, ( int )lHideout.Y ) );
								}
								else if ( lFort.Contains( x, y ) )
								{
									lMapObject.SetRegion( this.GetCell( ( int )lFort.X, ( int )lFort.Y ) );
								}
								else if ( lMercenaryCamp.Contains( x, y ) )
								{
									lMapObject.SetRegion( this.GetCell( ( int )lMercenaryCamp.X, ( int )lMercenaryCamp.Y ) );
								}
								else if ( lShrine.Contains( x, y ) )
								{
									lMapObject.SetRegion( this.GetCell( ( int )lShrine.X, ( int )lShrine.Y ) );
								}
								else
								{
									lMapObject.SetRegion( lCell );
								}

								this.mComplexMarkers.Add( lCell.ComplexMapCellID, lMapObject );
								lIsNew = true;
							}

							if ( lMapObject != null )
							{
								if ( aUpdatePosition || lIsNew )
								{
									lMapObject.UpdatePosition();
									lMapObject.UIObject.SetActive( lMapObject.GetMinZoomLevel() <= this.GetZoomLevel() );
									// Sized the same way ApplyScale sizes zoom-2 markers: current
									// scale / max scale × 1.5.
									lMapObject.SetScale( (this.GetCurrentScale() / this.GetMaxScale()) * 1.5f );
								}
							}
						}
						else if ( this.mComplexMarkers.ContainsKey( lCell.ComplexMapCellID ) )
						{
							// The section is off screen, so its marker leaves the dictionary and
							// is disposed; it is created again if the section comes back into
							// view.
							MapMarker lMapObject = this.mComplexMarkers[ lCell.ComplexMapCellID ];
							this.mComplexMarkers.Remove( lCell.ComplexMapCellID );
							PrefabUtils.DisposeObject( lMapObject );
						}
					}
				}
			}
		}
		else
		{
			// Complex markers exist only at zoom 2, so any other zoom, or no current camera,
			// disposes all of them.
			foreach ( MapMarker mapObject in this.mComplexMarkers.Values )
			{
				PrefabUtils.DisposeObject( mapObject );
			}

			this.mComplexMarkers.Clear();
		}
	}

	/// <summary>
	/// Markers and borders go first, then both tile maps, before the base class disposes the
	/// control.
	/// </summary>
	protected override void _DisposeInternal()
	{
		this.ClearMarkers();

		PrefabUtils.ReleaseObject<TileMap>( ref this.mTileMap );
		PrefabUtils.ReleaseObject<TileMap>( ref this.mCapitalTileMap );

		base._DisposeInternal();
	}

	/// <summary>
	/// Reads mfr[aX][aY] only when both indices are below the array lengths. A missing ccv, an
	/// index past the end or a null entry is replaced by MapCell2.CreateEmpty. That call uses the
	/// continent's code, or the default code of BundleOffer.Current when no continent is set.
	/// </summary>
	private MapCell2 GetCell( int aX, int aY )
	{
		MapCell2 lCell = null;

		if ( this.mContinent != null && this.mContinent.ccv != null && aX < this.mContinent.ccv.mfr.Length && aY < this.mContinent.ccv.mfr[ aX ].Length )
		{
			lCell = this.mContinent.ccv.mfr[ aX ][ aY ];
		}

		if ( lCell == null )
		{
            string id;

            if ( this.mContinent != null )
            {
                id = this.mContinent.Code;
            }
            else
            {
                id = BundleOffer.Current.Default.Code;
            }

            lCell = MapCell2.CreateEmpty( id, aX, aY );
		}

		return lCell;
	}
	/// <summary>
	/// A section is visible unless the continent has a ccq rectangle that does not contain it; with
	/// no continent or no ccq, every section is visible.
	/// </summary>
	private bool IsSectionVisible( int aX, int aY )
	{
		bool lResult = true;

		if ( this.GetContinent() != null && this.GetContinent().ccq != null && !this.GetContinent().ccq.Contains( aX, aY ) )
		{
			lResult = false;
		}

		return lResult;
	}
	/// <summary>
	/// Sets the tile ID and colour for one cell, creating the tile when needed. The colour is reset
	/// to white first so a reused tile keeps no old tint. Hidden sections get ID 11. For visible
	/// ones the first matching rule wins: rival-kingdom ownership, then guild-war colouring, then
	/// the coh switch. Afterwards a non-null cco.ezt overrides all of these with 2 inside it and 12
	/// outside.
	/// </summary>
	private Tile UpdateTile( Tile aTile, MapCell2 aCell )
	{
		if ( aTile == null )
		{
			aTile = new Tile();
		}

		aTile.Color = Color.white;

		if ( this.IsSectionVisible( aCell.cof, aCell.cog ) )
		{
			if ( aCell.SectionOwnedByRivalKingdom )
			{
				aTile.TileID = ( byte )((aCell.IsHomelandOf( PlayerState.Current.GuildInfo )) ? 13 : 12);
			}
			else if ( this.GetContinent().IsUnderGuildWar )
			{
				if ( this.IsGuildOverlayShown() )
				{
					if ( aCell.cot >= 0 && aCell.cou > 0 )
					{
						aTile.TileID = 14;
						aTile.Color = PlayerState.GetGuildColor( aCell.cot );

						if ( this.mMinOccupation < this.mMaxOccupation )
						{
							// Alpha runs from full at the lowest occupation down to 0.2 at the
							// highest. With min 2, max 10 and cou 4, (10 − 4) / 8 = 0.75, and the
							// Lerp gives 0.2 + 0.8 × 0.75 = 0.8. The min < max test skips this
							// when Rebuild found fewer than two distinct values, which also keeps
							// the divisor non-zero.
							aTile.Color = new Color( aTile.Color.r, aTile.Color.g, aTile.Color.b,
								aTile.Color.a * Mathf.Lerp( 0.2f, 1.0f, ( float )(this.mMaxOccupation - aCell.cou) / ( float )(this.mMaxOccupation - this.mMinOccupation) ) );
						}
					}
					else
					{
						aTile.TileID = 2;
					}
				}
				else if ( aCell.cov != null )
				{
					aTile.TileID = 14;
					aTile.Color = aCell.SectionColor;
				}
				else
				{
					aTile.TileID = 2;
				}
			}
			else
			{
				// Each coh value has a separate ID when the cell is the player's guild homeland.
				// Values other than 0 to 3 and −1 leave TileID as it was, so a reused tile keeps
				// its earlier ID.
				switch ( aCell.coh )
				{
					case 0:
						aTile.TileID = ( byte )((aCell.IsHomelandOf( PlayerState.Current.GuildInfo )) ? 7 : 1);
					break;
					case 1:
						aTile.TileID = ( byte )((aCell.IsHomelandOf( PlayerState.Current.GuildInfo )) ? 9 : 5);
					break;
					case 2:
						aTile.TileID = ( byte )((aCell.IsHomelandOf( PlayerState.Current.GuildInfo )) ? 6 : 0);
					break;
					case 3:
						aTile.TileID = ( byte )((aCell.IsHomelandOf( PlayerState.Current.GuildInfo )) ? 8 : 4);
					break;
					case -1:
						aTile.TileID = ( byte )((aCell.IsHomelandOf( PlayerState.Current.GuildInfo )) ? 10 : 2);
					break;
					default:
					break;
				}
			}

			if ( this.GetContinent().cco != null && this.GetContinent().cco.ezt != null )
			{
				// Applied last, so for visible cells it replaces every ID chosen above and clears
				// any guild tint.
				aTile.TileID = ( byte )((this.GetContinent().cco.ezt.Contains( aCell.cof, aCell.cog ) ) ? 2 : 12);
				aTile.Color = Color.white;
			}
		}
		else
		{
			aTile.TileID = 11;
		}

		return aTile;
	}

	private MapMarker AddMarker( string aPrefab, Vector2 aOffset )
	{
		// The default marker scale shrinks as the continent gets wider: 12 / 24 sections gives
		// 0.5. The 12.0f keeps the division in floating point.
		return this.AddMarker( aPrefab, aOffset, 12.0f / this.mContinent.ContinentSectionWidth );
	}
	/// <summary>
	/// Builds a marker under the MiniMapIcons child, tied to the mask, a map size of sections × 128
	/// and the continent, and registers it nowhere, so the caller owns it. The y scale divides out
	/// the control's vertical scale: with a control y scale of 0.5 the marker gets 2 × aScale
	/// vertically and keeps its proportions on screen.
	/// </summary>
	private MapMarker CreateMarker( string aPrefab, Vector2 aOffset, float aScale )
	{
		var lMap = new MapMarker( aPrefab, this.UIObject.GetChild( "MiniMapIcons" ), this.mMapMask, new Vector2( this.GetWidthInSections() * 128, this.GetHeightInSections() * 128 ), this.GetContinent() );

		lMap.SetMapPosition( aOffset );

		lMap.UIObject.transform.localScale = new Vector3( 1.0f, 1.0f / this.UIObject.transform.localScale.y, 1.0f ) * aScale;

		return lMap;
	}
	/// <summary>
	/// Registering in mMarkers is what lets ApplyScale update the marker and ClearMarkers dispose
	/// it.
	/// </summary>
	private MapMarker AddMarker( string aPrefab, Vector2 aOffset, float aScale )
	{
		var lMap = this.CreateMarker( aPrefab, aOffset, aScale );

		this.mMarkers.Add( lMap );

		return lMap;
	}
	/// <summary>
	/// Draws a landmark that covers a square block of sections using only its anchor tile, the one
	/// at the rectangle's X and Y. That tile is shifted by 64 × (Width − 1) on both axes and scaled
	/// by 1 + (Width − 1) / 2, plus 0.05 when wider than one section. Width 2 gives Offset (64, 64)
	/// and Scale 1.55; width 3 gives (128, 128) and 2.05. Height is never read, so the block is
	/// taken as Width by Width.
	/// </summary>
	private void PlaceLandmark( Rectangle aOccupiedSection, GameObject aPrefab )
	{
		int lX = ( int )aOccupiedSection.X;
		int lY = ( int )aOccupiedSection.Y;

		MapCell2 lCell = this.GetCell( lX, lY );

		this.mTileMap.Tiles[ lX, lY ] = this.UpdateTile( this.mTileMap.Tiles[ lX, lY ], lCell );
		this.mTileMap.Tiles[ lX, lY ].Offset = new Vector2( 64, 64 ) * (float)(aOccupiedSection.Width - 1);
		this.mTileMap.Tiles[ lX, lY ].Scale = (1.0f + (aOccupiedSection.Width - 1) / 2.0f) + ((aOccupiedSection.Width > 1) ? 0.05f : 0.0f);

		// The icon is rotated −45 degrees about z, centred on the rectangle's centre in mask
		// units, scaled with the block width, and shown only when the anchor section is visible.
		aPrefab.transform.localRotation = Quaternion.Euler( 0, 0, -45 );
		aPrefab.transform.localPosition = new Vector3( (aOccupiedSection.CenterF.X - (this.GetWidthInSections() / 2)) * 128.0f,
			(aOccupiedSection.CenterF.Y - (this.GetHeightInSections() / 2)) * 128.0f, 0 );
		aPrefab.transform.localScale = new Vector3( 1.1f, 1.1f, 1.1f ) * aOccupiedSection.Width;

		aPrefab.SetActive( this.IsSectionVisible( lX, lY ) );

		// Scale is applied to a copy, so the caller's rectangle, which Rebuild keeps using for
		// Contains tests, stays unchanged.
		Rectangle lRect = new Rectangle( aOccupiedSection );
		lRect.Scale( this.GetContinent().SectionWidth, this.GetContinent().SectionHeight );
		this.AddCellOutlines( (Vector2)lRect.Center, lX, lY, lCell );
	}
	/// <summary>
	/// Returns the same path whatever aTempleType is.
	/// </summary>
	private string GetContestedBorderPath( int aTempleType )
	{
		return "Outlines/ContestedBorder.png";
	}
	/// <summary>
	/// Adds outline markers for a visible section: a yellow or contested border in guild war, or
	/// else a red or contested border for contested cells. In both cases it also adds a grey
	/// outline for closed arenas. Border outlines use minimum zoom 1. The arena outline uses 2, so
	/// ApplyScale shows and resizes it only at zoom 2.
	/// </summary>
	private void AddCellOutlines( Vector2 aOffset, int aX, int aY, MapCell2 aCell )
	{
		if ( this.IsSectionVisible( aX, aY ) )
		{
			if ( this.mContinent.IsUnderGuildWar )
			{
				MapMarker lMapObject = null;

				// A yellow border marks cells where GetPlot returns 1 and the player's guild does not
				// pass both IsHeldBy and IsHomelandOf. When it is drawn, the contested border is skipped.
				if ( PlayerState.Current.CurrentGuild != null && PlayerState.Current.CurrentGuild.GetPlot(aCell.ComplexMapCellID) == 1)
                {
					if ( !aCell.IsHeldBy( PlayerState.Current.GuildInfo ) || !aCell.IsHomelandOf( PlayerState.Current.GuildInfo ) )
					{
						lMapObject = this.AddMarker( "Outlines/BorderYellow.png", aOffset );
						lMapObject.SetMinZoomLevel( 1 );
					}
				}

				if ( aCell.IsContested && lMapObject == null )
				{
					this.AddMarker( this.GetContestedBorderPath( aCell.coi ), aOffset ).SetMinZoomLevel( 1 );
				}
			}
			else if ( aCell.IsContested )
			{
				string lResourceName;

                if ( aCell.TempleOwnedByRivalKingdom )
                {
					lResourceName = "Outlines/BorderRed.png";
				}
				else
				{
					lResourceName = this.GetContestedBorderPath( aCell.coi );
				}

				this.AddMarker( lResourceName, aOffset ).SetMinZoomLevel( 1 );
			}

			if ( aCell.IsArena && !aCell.IsArenaOpen )
			{
				this.AddMarker( "GreyOutline.png", aOffset ).SetMinZoomLevel( 2 );
			}
		}
	}

	/// <summary>
	/// Rebuilds the whole map for mContinent. The order of steps matters. Earlier markers and
	/// borders are cleared first. The occupation range is found before any UpdateTile call uses it.
	/// The main tile map is filled before the capital tile map copies from it.
	/// </summary>
	private void Rebuild()
	{
		this.ClearMarkers();

		// The first mask size is sections × 128; a ccq rectangle later changes it to that
		// rectangle's size.
		this.mMapMask.width = this.GetWidthInSections() * 128;
		this.mMapMask.height = this.GetHeightInSections() * 128;

		// The occupation bounds start inverted, with min at width × height and max at 0, and
		// tighten over cells with cot ≥ 0 and cou > 0. Cells with cou 3 and 7 give 3 and 7. With
		// no such cell min stays larger than max, and UpdateTile skips alpha scaling.
		this.mMinOccupation = (this.GetWidthInSections() * this.GetHeightInSections());
		this.mMaxOccupation = 0;

		if ( this.mContinent != null && this.mContinent.ccv != null )
		{
			for ( int i = 0; i < this.mContinent.ccv.mfr.Length; ++i )
			{
				for ( int j = 0; j < this.mContinent.ccv.mfr[ i ].Length; ++j )
				{
					MapCell2 lCell = this.mContinent.ccv.mfr[ i ][ j ];

					if ( lCell != null && (lCell.cot >= 0 && lCell.cou > 0) )
					{
						this.mMinOccupation = Math.Min( this.mMinOccupation, lCell.cou );
						this.mMaxOccupation = Math.Max( this.mMaxOccupation, lCell.cou );
					}
				}
			}
		}

		// The tile map is created only on the first rebuild, with that continent's section counts,
		// and is reused afterwards.
		if ( this.mTileMap == null )
		{
			this.mTileMap = new TileMap( this.mMapMask.transform, this.mTileMaterial, 4, 4, this.GetWidthInSections(), this.GetHeightInSections(), 128, 128 );

			this.mTileMap.TileObject.SetLayerRecursively( this.mMapMask.gameObject.layer );
			this.mTileMap.TileObject.transform.localPosition = Vector3.zero;
			this.mTileMap.TileObject.transform.localScale = Vector3.one;
			this.mTileMap.TileObject.transform.localRotation = Quaternion.Euler( -90, 0, 0 );
		}

		bool lHaveTemple = false;
		bool lHaveHideout = false;
		bool lHaveMercenaryCamp = false;
		bool lHaveFort = false;
		bool lHaveShrine = false;

		Rectangle lTemple = this.GetContinent().GetTemple();
		Rectangle lHideout = this.GetContinent().GetHideout();
		Rectangle lMercenaryCamp = this.GetContinent().GetMercenaryCamp();
		Rectangle lFort = this.GetContinent().GetFort();
		Rectangle lShrine = this.GetContinent().GetShrine();

		// All icons are hidden first; only landmarks found in the loop below are shown again by
		// PlaceLandmark.
		this.mShrineIcon.SetActive( false );
		this.mTempleIcon.SetActive( false );
		this.mHideoutIcon.SetActive( false );
		this.mMercenaryCampIcon.SetActive( false );
		this.mFortIcon.SetActive( false );

		for ( int lX = 0; lX < this.GetWidthInSections(); ++lX )
		{
			for ( int lY = 0; lY < this.GetHeightInSections(); ++lY )
			{
				// The first landmark whose rectangle contains a section claims it, in the order
				// shrine, temple, hideout, mercenary camp, fort. Each landmark is placed once, at
				// the first contained section the scan reaches; its other sections get no tile
				// update or outline here.
				if ( lShrine.Contains( lX, lY ) )
				{
					if ( !lHaveShrine )
					{
						this.PlaceLandmark( lShrine, this.mShrineIcon );
						lHaveShrine = true;

						// PlaceLandmark may have activated the icon, so the hide flag must be
						// applied after it.
						if ( this.IsTempleHiddenOnMiniMap() )
						{
							this.mShrineIcon.SetActive( false );
						}
					}
				}
				else if ( lTemple.Contains( lX, lY ) )
				{
					if ( !lHaveTemple )
					{
						this.PlaceLandmark( lTemple, this.mTempleIcon );
						lHaveTemple = true;
					}
				}
				else if ( lHideout.Contains( lX, lY ) )
				{
					if ( !lHaveHideout )
					{
						this.PlaceLandmark( lHideout, this.mHideoutIcon );
						lHaveHideout = true;
					}
				}
				else if ( lMercenaryCamp.Contains( lX, lY ) )
				{
					if ( !lHaveMercenaryCamp )
					{
						this.PlaceLandmark( lMercenaryCamp, this.mMercenaryCampIcon );
						lHaveMercenaryCamp = true;
					}
				}
				else if ( lFort.Contains( lX, lY ) )
				{
					if ( !lHaveFort )
					{
						this.PlaceLandmark( lFort, this.mFortIcon );
						lHaveFort = true;
					}
				}
				else
				{
					MapCell2 lCell = this.GetCell( lX, lY );

					this.mTileMap.Tiles[ lX, lY ] = this.UpdateTile( this.mTileMap.Tiles[ lX, lY ], lCell );

					Rectangle lRect = this.GetContinent().GetSectionRectangle( lX, lY ).Scale( this.GetContinent().SectionWidth, this.GetContinent().SectionHeight );
					this.AddCellOutlines( ( Vector2 )lRect.Center, lX, lY, lCell );
				}
			}
		}

		this.mTileMap.UpdateTileMap();

		// During guild war, a second tile map marks the player's guild homeland with tile 15 over
		// sections that have a main tile, copying each tile's layout with Assign. All other
		// entries are set to null so old marks vanish. The map sits 16 units off the main map on
		// local z.
		if ( this.GetContinent() != null && this.GetContinent().IsUnderGuildWar && PlayerState.Current.GuildInfo != null )
		{
			if ( this.mCapitalTileMap == null )
			{
				this.mCapitalTileMap = new TileMap( this.mMapMask.transform, this.mTileMaterial, 4, 4, this.GetWidthInSections(), this.GetHeightInSections(), 128, 128 );

				this.mCapitalTileMap.TileObject.SetLayerRecursively( this.mMapMask.gameObject.layer );
				this.mCapitalTileMap.TileObject.transform.localPosition = new Vector3( 0, 0, -16 );
				this.mCapitalTileMap.TileObject.transform.localScale = Vector3.one;
				this.mCapitalTileMap.TileObject.transform.localRotation = Quaternion.Euler( -90, 0, 0 );
			}

			for ( int lX = 0; lX < this.GetWidthInSections(); ++lX )
			{
				for ( int lY = 0; lY < this.GetHeightInSections(); ++lY )
				{
					if ( this.mTileMap.Tiles[ lX, lY ] != null && this.GetCell( lX, lY ).IsHomelandOf( PlayerState.Current.GuildInfo ) )
					{
						if ( this.mCapitalTileMap.Tiles[ lX, lY ] == null )
						{
							this.mCapitalTileMap.Tiles[ lX, lY ] = new Tile();
						}

						this.mCapitalTileMap.Tiles[ lX, lY ].Assign( this.mTileMap.Tiles[ lX, lY ] );
						this.mCapitalTileMap.Tiles[ lX, lY ].TileID = 15;
						this.mCapitalTileMap.Tiles[ lX, lY ].Color = Color.white;
					}
					else
					{
						this.mCapitalTileMap.Tiles[ lX, lY ] = null;
					}
				}
			}

			this.mCapitalTileMap.UpdateTileMap();
		}
		else if ( this.mCapitalTileMap != null )
		{
			// Outside guild war, or without guild info, an existing capital map is emptied instead
			// of released.
			for ( int lX = 0; lX < this.GetWidthInSections(); ++lX )
			{
				for ( int lY = 0; lY < this.GetHeightInSections(); ++lY )
				{
					this.mCapitalTileMap.Tiles[ lX, lY ] = null;
				}
			}

			this.mCapitalTileMap.UpdateTileMap();
		}

		if ( this.mContinent != null && this.mContinent.ccv != null )
		{
			// Friendly borders are white and hostile ones orange, both at alpha 200/256 ≈ 0.78.
			Color lFriendStartColour = Color.white;
			Color lEnemyStartColour = DialogHelper.GetOrangeColor();

			lFriendStartColour.a = 200f / 256f;
			lEnemyStartColour.a = 200f / 256f;

			// During guild war, outlines traced around guild-held cells take the place of faction
			// borders.
			if(this.mContinent.IsUnderGuildWar)
            {
				this.DrawGuildBorders( lFriendStartColour, lEnemyStartColour );
			}
			else if ( this.mContinent.ccv.FactionBorders != null )
			{
				for ( int i = 0; i < this.mContinent.ccv.FactionBorders.Length; ++i )
				{
					Rectangle lRect = this.mContinent.ccv.FactionBorders[ i ];

					// A faction rectangle counts as friendly when GetBorderFaction for it matches
					// the player's faction.
					Color lColour = (PlayerState.Current.Faction == this.mContinent.ccv.GetBorderFaction( i )) ? lFriendStartColour : lEnemyStartColour;

					this.DrawFactionBorder( lRect, lColour );
				}
			}
		}

		// Last map objects to draw, so that they will display above everything else.
		if ( this.mContinent != null )
		{
			// Missing cell data is requested through RequestContinentData; this pass draws only
			// what is already present.
			if ( this.mContinent.ccv == null )
			{
				this.RequestContinentData( this.mContinent.Code );
			}

			if ( this.mContinent.Code == PlayerState.Current.MainCity.Continent.Code )
			{
				// Player Kingdom
				this.AddMarker( "KingdomSection", new Vector2( PlayerState.Current.MainCity.MapX, PlayerState.Current.MainCity.MapY ) );
			}

			if ( this.mContinent.cco != null && this.mContinent.cco.ezj != null )
			{
				// Guild Homeland
				this.AddMarker( "HomelandSection", new Vector2( this.mContinent.cco.ezj.X, this.mContinent.cco.ezj.Y ) );
			}

			// The ezt rectangle, which also decides tile IDs in UpdateTile, gets an orange border
			// in section units.
			if ( this.mContinent.cco != null && this.mContinent.cco.ezt != null )
			{
				Color lColour = DialogHelper.GetOrangeColor();
				lColour.a = 200f / 256f;
				this.DrawRectangleBorder( this.mContinent.cco.ezt, lColour );
			}

			if ( this.mContinent.ccq != null )
			{
				this.mMapMask.width = ( int )(this.mContinent.ccq.Width * 128);
				this.mMapMask.height = ( int )(this.mContinent.ccq.Height * 128);
			}

			// The marker for the point the main scene is looking at is added only when that point
			// lies on this continent.
			Vector2 lWorldMapPoint = ServiceHub.Scene.MainScene.GetWorldPoint();
			Continent kingdom = BundleOffer.Current.FindContinentAt( ( int )lWorldMapPoint.x, ( int )lWorldMapPoint.y );
			if ( kingdom != null && kingdom.Code == this.mContinent.Code )
			{
				// Player look-atee point
				this.AddMarker( "PlayerLocation", kingdom.ToMapPosition( ServiceHub.Scene.MainScene.GetWorldPoint() ) );
			}

			// Each spy whose current map point lies on this continent gets a marker.
			for ( int i = 0; i < PlayerState.Current.Report.Spies.Count; ++i )
			{
				LocatedPointF bookmark = PlayerState.Current.Report.Spies[ i ].CurrentMapPoint;

				if ( this.mContinent.Code == bookmark.Map.Code )
				{
					// Spies
					this.AddMarker( "Spy", ( Vector2 )( PointF )bookmark );
				}
			}
		}

		// Plain markers keep their state from creation until ApplyScale sets their visibility by
		// zoom; this call handles only the complex markers.
		this.RefreshMarkers( true );
	}

	private void RequestContinentData( string aContinentName )
	{
		var lContext = new LoadContinentContext();
		lContext.ContinentName = aContinentName;
		lContext.Owner = this;

		// The context carries the continent name and this control, so the OnRegionsReceived
		// callback registered on the request can reach them.
		new MailRequest().Send( new GammaRecord() { ContinentCode = lContext.ContinentName } ).SetCallback( new CommandBase<GammaRecord, DeltaRecord>.Callback( lContext.OnRegionsReceived ) );
	}

	/// <summary>
	/// Draws the outer edges of guild-held areas, one 128-unit segment per side. A neighbour that
	/// is also guild-held gets no segment even when a different guild holds it. The colour depends
	/// only on whether the player's guild holds the cell.
	/// </summary>
	private void DrawGuildBorders( Color aGuildColour, Color aEnemyColour )
	{
		for ( int x = 0; x < this.mContinent.ccv.mfr.Length; ++x )
		{
			for ( int y = 0; y < this.mContinent.ccv.mfr[ x ].Length; ++y )
			{
				if ( this.mContinent.ccv.IsGuildHeld( x, y ) )
				{
					Color lColor = (this.mContinent.ccv.mfr[ x ][ y ].IsHeldBy( PlayerState.Current.GuildInfo )) ? aGuildColour : aEnemyColour;

					// A segment is drawn on each side whose neighbour does not pass IsGuildHeld, which
					// traces the outline of the region.
					if ( this.mContinent.ccv.IsGuildHeld( x - 1, y ) == false )
					{
						this.AddBorderSegment( x, y + 0.5f, lColor, true );
					}

					if ( this.mContinent.ccv.IsGuildHeld( x + 1, y ) == false )
					{
						this.AddBorderSegment( x + 1, y + 0.5f, lColor, true );
					}

					if ( this.mContinent.ccv.IsGuildHeld( x, y - 1 ) == false )
					{
						this.AddBorderSegment( x + 0.5f, y, lColor, false );
					}

					if ( this.mContinent.ccv.IsGuildHeld( x, y + 1 ) == false )
					{
						this.AddBorderSegment( x + 0.5f, y + 1, lColor, false );
					}
				}
			}
		}
	}
	/// <summary>
	/// Places a 128-wide border sprite at section coordinates (aX, aY), shifted by half the section
	/// counts with integer division and multiplied by 128. On an 8 by 8 grid, the left edge of cell
	/// (2, 3) at (2, 3.5) lands at (−256, −64). rotate turns the sprite 90 degrees for edges
	/// between columns. The sprite is kept in mBorderSprites for ClearMarkers.
	/// </summary>
	private void AddBorderSegment( float aX, float aY, Color aColour, bool rotate )
	{

		UISprite lSprite = PrefabUtils.AddPrefabChild( this.GetBorderSpritePath(), this.mMapMask.gameObject ).GetComponent<UISprite>();
		lSprite.color = aColour;
		lSprite.width = 128;
		lSprite.transform.localPosition = new Vector3( (aX - (this.GetWidthInSections() / 2)) * 128.0f,
			(aY - (this.GetHeightInSections() / 2)) * 128.0f, 0 );

		if ( rotate )
		{
			lSprite.transform.localRotation = Quaternion.Euler( 0, 0, 90 );
		}

		this.mBorderSprites.Add( lSprite.gameObject );
	}

	/// <summary>
	/// Draws four sprites along the edges of a rectangle given in section units, and draws nothing
	/// for a rectangle with no area. Horizontal edges are centred at (xMax + xMin − width) × 64,
	/// the midpoint in 128-unit space. For x from 2 to 5 on a width-10 map this gives a 384-wide
	/// sprite at (5 + 2 − 10) × 64 = −192. Vertical edges are rotated 90 degrees and centred the
	/// same way on y.
	/// </summary>
	private void DrawRectangleBorder( Rectangle aRectangle, Color aColour )
	{
		if ( aRectangle.Width > 0 && aRectangle.Height > 0 )
		{
			UISprite lSprite;

			long lMinX = aRectangle.xMin;
			long lMaxX = aRectangle.xMax;
			long lMinY = aRectangle.yMin;
			long lMaxY = aRectangle.yMax;

			lSprite = PrefabUtils.AddPrefabChild( this.GetBorderSpritePath(), this.mMapMask.gameObject ).GetComponent<UISprite>();
			lSprite.color = aColour;
			lSprite.width = (int)((lMaxX - lMinX) * 128);
			lSprite.transform.localPosition = new Vector3( (lMaxX + lMinX - this.GetWidthInSections()) * 64, (lMinY - (this.GetHeightInSections() / 2)) * 128, 0 );
			this.mBorderSprites.Add( lSprite.gameObject );

			lSprite = PrefabUtils.AddPrefabChild( this.GetBorderSpritePath(), this.mMapMask.gameObject ).GetComponent<UISprite>();
			lSprite.color = aColour;
			lSprite.width = (int)((lMaxX - lMinX) * 128);
			lSprite.transform.localPosition = new Vector3( (lMaxX + lMinX - this.GetWidthInSections()) * 64, (lMaxY - (this.GetHeightInSections() / 2)) * 128, 0 );
			this.mBorderSprites.Add( lSprite.gameObject );

			lSprite = PrefabUtils.AddPrefabChild( this.GetBorderSpritePath(), this.mMapMask.gameObject ).GetComponent<UISprite>();
			lSprite.color = aColour;
			lSprite.width = (int)((lMaxY - lMinY) * 128);
			lSprite.transform.localPosition = new Vector3( (lMinX - (this.GetWidthInSections() / 2)) * 128, (lMaxY + lMinY - this.GetHeightInSections()) * 64, 0 );
			lSprite.transform.localRotation = Quaternion.Euler( 0, 0, 90 );
			this.mBorderSprites.Add( lSprite.gameObject );

			lSprite = PrefabUtils.AddPrefabChild( this.GetBorderSpritePath(), this.mMapMask.gameObject ).GetComponent<UISprite>();
			lSprite.color = aColour;
			lSprite.width = (int)((lMaxY - lMinY) * 128);
			lSprite.transform.localPosition = new Vector3( (lMaxX - (this.GetWidthInSections() / 2)) * 128, (lMaxY + lMinY - this.GetHeightInSections()) * 64, 0 );
			lSprite.transform.localRotation = Quaternion.Euler( 0, 0, 90 );
			this.mBorderSprites.Add( lSprite.gameObject );
		}
	}

	/// <summary>
	/// Converts a rectangle in map units to sections with long division, which truncates, and draws
	/// just one horizontal and one vertical edge. Each edge sits on the minimum side unless that
	/// side is 0, in which case it sits on the maximum. For x from 0 to 400 with SectionWidth 100
	/// the sections run 0 to 4, so the vertical edge lands at section 4.
	/// </summary>
	private void DrawFactionBorder( Rectangle aRectangle, Color aColour )
	{
		if ( aRectangle.Width > 0 && aRectangle.Height > 0 )
		{
			UISprite lSprite;

            long lMinX = aRectangle.xMin / this.GetContinent().SectionWidth;
			long lMaxX = aRectangle.xMax / this.GetContinent().SectionWidth;
			long lMinY = aRectangle.yMin / this.GetContinent().SectionHeight;
			long lMaxY = aRectangle.yMax / this.GetContinent().SectionHeight;
			var lTopCoordY = lMinY == 0 ? lMaxY : lMinY;
			lSprite = PrefabUtils.AddPrefabChild( this.GetBorderSpritePath(), this.mMapMask.gameObject ).GetComponent<UISprite>();
			lSprite.color = aColour;
			lSprite.width = (int)((lMaxX - lMinX) * 128);
			lSprite.transform.localPosition = new Vector3( (lMaxX + lMinX - this.GetWidthInSections()) * 64, (lTopCoordY - (this.GetHeightInSections() / 2)) * 128, 0 );
			this.mBorderSprites.Add( lSprite.gameObject );

			var lTopCoordX = lMinX == 0 ? lMaxX : lMinX;
			lSprite = PrefabUtils.AddPrefabChild( this.GetBorderSpritePath(), this.mMapMask.gameObject ).GetComponent<UISprite>();
			lSprite.color = aColour;
			lSprite.width = (int)((lMaxY - lMinY) * 128);
			lSprite.transform.localPosition = new Vector3( (lTopCoordX - (this.GetWidthInSections() / 2)) * 128, (lMaxY + lMinY - this.GetHeightInSections()) * 64, 0 );
			lSprite.transform.localRotation = Quaternion.Euler( 0, 0, 90 );
			this.mBorderSprites.Add( lSprite.gameObject );
		}
	}

	/// <summary>
	/// Disposes and forgets every plain marker, complex marker and border sprite; the tile maps and
	/// landmark icons are left in place.
	/// </summary>
	private void ClearMarkers()
	{
		if ( this.mMarkers != null )
		{
			for ( int i = 0; i < this.mMarkers.Count; ++i )
			{
				PrefabUtils.DisposeObject( this.mMarkers[ i ] );
			}

			this.mMarkers.Clear();
		}

		if ( this.mComplexMarkers != null )
		{
			foreach ( MapMarker mapObject in this.mComplexMarkers.Values )
			{
				PrefabUtils.DisposeObject( mapObject );
			}

			this.mComplexMarkers.Clear();
		}

		if ( this.mBorderSprites != null )
		{
			for ( int i = 0; i < this.mBorderSprites.Count; ++i )
			{
				PrefabUtils.DisposeObject( this.mBorderSprites[ i ] );
			}

			this.mBorderSprites.Clear();
		}
	}

	private sealed partial class LoadContinentContext
	{
		/// <summary>
		/// Holds the requested continent name and the owning control for the continent-data
		/// callback.
		/// </summary>
		internal string ContinentName;
		internal ContinentMapControl Owner;
	}

	private Continent mContinent;
	/// <summary>
	/// Starts at 0, so the constructor's SetZoomLevel(1) counts as a change.
	/// </summary>
	private int mZoomLevel;
	/// <summary>
	/// Both start at 1, so the min &lt; max test fails and UpdateTile leaves tile alpha alone until
	/// Rebuild sets a real range.
	/// </summary>
	private int mMinOccupation = 1;
	private int mMaxOccupation = 1;
	/// <summary>
	/// Markers added through AddMarker; replaced on every Rebuild and updated by ApplyScale.
	/// </summary>
	private List<MapMarker> mMarkers;
	private List<GameObject> mBorderSprites;
	private UIWidget mMapMask;
	private Material mTileMaterial;
	private TileMap mTileMap;
	/// <summary>
	/// Homeland overlay that is filled only during guild war and emptied otherwise.
	/// </summary>
	private TileMap mCapitalTileMap;
	/// <summary>
	/// Zoom-2 markers keyed by ComplexMapCellID, created and culled by RefreshMarkers.
	/// </summary>
	private Dictionary<string, MapMarker> mComplexMarkers;
	private GameObject mShrineIcon;
	private GameObject mTempleIcon;
	private GameObject mHideoutIcon;
	private GameObject mMercenaryCampIcon;
	private GameObject mFortIcon;
	private float mMaxScale;
	private float mMinScale;
	private bool mShowGuildOverlay;
	/// <summary>
	/// Tile currently enlarged by HighlightTileAt, or null when nothing is highlighted.
	/// </summary>
	private Tile mHighlightedTile;
}
