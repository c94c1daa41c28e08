/*
 * Builds and maintains the contents of a world-map view for one rectangle in world coordinates, as
 * a singleton created on first access. Setting ViewRect runs RebuildView, which first picks the
 * continents overlapping the view (plus the main city's continent) and disposes the block loaders
 * of all others. It then gathers armies and map cells from 32-unit blocks that _GetWorldBlockAt
 * loads on demand, adds synthetic cells for borders, walls, guild plots and march lines, and
 * assigns the two observable dictionaries in one step. Between rebuilds, collection events from
 * each block loader feed _AddArmy, _RemoveArmy, _AddMapCell and _RemoveMapCell, and OnUpdate,
 * registered with the Long update group, re-checks marching armies. The view dictionaries and the
 * loader table are each locked on themselves, and selection is tracked through one map cell whose
 * army carries an IsSelected flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Mineria.Data;
using Mineria.Utils;

using ServiceHub.Model;


/// <summary>
/// Keeps track of the map cells and armies in the current world map view.
/// </summary>
public sealed partial class MapViewManager : ObservableEntity, IUpdatable
{
    /// <summary>
    /// A dictionary of all the current block loaders.
    /// </summary>
    private Dictionary<string, BlockLoader> _activeBlocks;
    
    /// <summary>
    /// A list of all the continents in view.
    /// </summary>
    private List<Continent> _continentsInView;
    
    /// <summary>
    /// An observable object dictionary of all the map cells in view.
    /// </summary>
    private ObservableDictionary<string, MapCell> _mapCellsInView;
    
    /// <summary>
    /// An observable object dictionary of all the marching armies in view.
    /// </summary>
    private ObservableDictionary<string, Army> _armiesInView;


    /// <summary>
    /// A flag indicating if this map manager is turned on.
    /// </summary>
    private bool _isEnabled
      = true;

    /// <summary>
    /// Backing field for the selected map cell.
    /// </summary>
    private MapCell _selectedMapCell;
    
    /// <summary>
    /// Backing field for the view rectangle.
    /// </summary>
    private Rectangle _viewRect;

    /// <summary>
    /// Backing field for the tracking army.
    /// </summary>
    private Army _trackingArmy;


    /// <summary>
    /// <para>The lock object for the singleton instance of <see cref="MapViewManager"/>.</para>
    /// </summary>
    private static object s_locker = new object();
    
    /// <summary>
    /// <para>The singleton instance object of <see cref="MapViewManager"/>.</para>
    /// </summary>
    private static MapViewManager s_instance = null;
    
    
    /// <summary>
    /// No outside instance creation for singleton service class.
    /// </summary>
    private MapViewManager()
    {
        // Create the dictionaries.
        this._activeBlocks = new Dictionary<string, BlockLoader>();

        // Create the lists.
        this._continentsInView = new List<Continent>();

        // Create the observable collections.
        this._mapCellsInView = new ObservableDictionary<string, MapCell>();
        // Both observable dictionaries must exist before ResetViewBounds below, because it clears
        // them; registering with the update manager comes last, so the update callback is only
        // registered once every collection has been created.
        this._armiesInView = new ObservableDictionary<string, Army>();
        
        // Reset the view bounds.
        this.ResetViewBounds();

        // Register for updates.
        UpdateManager.RegisterCallback(
            this,
            UpdateManager.UpdateGroup.Long
        );
    }

    /// <summary>
    /// <para>A singleton instance of <see cref="MapViewManager" />.</para>
    /// </summary>
    public static new MapViewManager Instance
    {
        // The outer null test lets the common path return without taking the lock; the second test
        // inside the lock stops two threads that both saw null from each building an instance.
        get
        {
            // First check to see if an instance value exists.
            // If not, then acquire lock and create instance value.
            if (MapViewManager.s_instance == null)
            {
                // Handles multithreaded architecture.
                lock (MapViewManager.s_locker)
                {
                    // This ensures multithreaded architecture only 
                    // creates one instance of singleton object.
                    if (MapViewManager.s_instance == null)
                    {
                        // Creating the instance has side effects: the constructor reads
                        // BundleOffer.Current and Continent.Current through ResetViewBounds and
                        // registers with UpdateManager, so both must be ready on first access.
                        MapViewManager.s_instance = new MapViewManager();
                    }
                }
            }
            
            // Return instance,
            return MapViewManager.s_instance;
        }
    }

    /// <summary>
    /// Releases the singleton instance.
    /// </summary>
    public static void ResetInstance()
    {
        // The same lock as creation is taken, so a release cannot interleave with a concurrent
        // first access to Instance.
        lock (MapViewManager.s_locker)
        {
            // Release the singleton instance.
            if (MapViewManager.s_instance != null)
            {
                // The field is passed by reference so PrefabUtils.ReleaseObject can act on the
                // stored singleton slot itself rather than on a copy of the reference.
                PrefabUtils.ReleaseObject<MapViewManager>(
                    ref MapViewManager.s_instance
                );
            }
        }
    }
    
    /// <summary>
    /// Gets or sets whether this map manager is enabled or not.
    /// </summary>
    public bool IsEnabled
    {
        // Reads the flag that gates _UpdateMapArmies, _UpdateDeployingArmies and _ArmyItemChanged;
        // map-cell updates and map-cell events are not gated by it.
        get
        {
            return this._isEnabled;
        }
        // Nothing happens when the assigned value equals the current one, so repeated enables do
        // not trigger a reload.
        set
        {
            // Comparing first keeps the three reload calls below from running when the flag does
            // not actually change.
            if (this._isEnabled != value)
            {
                this._isEnabled = value;
                
                // On enable the same three updates as RebuildView run, in the same order, because
                // armies and map cells are gathered from the continents chosen first.
                if (this._isEnabled)
                {
                    // Force reload information in view.
                    this._UpdateMapContinents();
                    this._UpdateMapArmies();
                    // While disabled only the army collection is emptied; map cells in view stay
                    // and keep updating from block events.
                    this._UpdateMapCells();
                }
                else
                {
                    // Clear the observable objects.
                    this._armiesInView.Clear();
                }
            }
        }
    }
    
    /// <summary>
    /// Gets or sets the currently selected map cell.
    /// </summary>
    public MapCell SelectedMapCell
    {
        // Returns the cell set last, which may be a synthetic cell built by _GetMapCellAt rather
        // than one stored in view.
        get
        {
            return this._selectedMapCell;
        }
        // Selecting the same cell again runs false then true, so its army ends up selected either
        // way.
        set
        {
            // The old cell's army is cleared before the backing field changes; doing it after
            // would leave the previous army flagged as selected.
            this._SetSelectedState(
                false
            );

            // The property name passed here comes from MessageFactory.LookupString rather than a
            // literal.
            this._SetProperty(
                MessageFactory.LookupString(1648928518),
                ref this._selectedMapCell,
                value
            );

            // Runs after the swap so the flag lands on the army of the new cell; a null cell or a
            // cell without an army leaves nothing flagged.
            this._SetSelectedState(
                true
            );
        }
    }

    /// <summary>
    /// Registers a notification callback for map cell collection changes.
    /// </summary>
    public void AddMapCellsListener(
        System.EventHandler<CollectionChangedEventArgs> a_callback
    )
    {
        // The handler is attached straight to the dictionary's event, so it hears every change
        // made to the map cells in view, including the bulk Assign in _UpdateMapCells.
        this._mapCellsInView.CollectionChanged += a_callback;
    }
    
    /// <summary>
    /// Removes a notification callback for map cell collection changes.
    /// </summary>
    public void RemoveMapCellsListener(
        System.EventHandler<CollectionChangedEventArgs> a_callback
    )
    {
        // A delegate built from the same method and target compares equal, so a fresh delegate for
        // the same method removes the earlier subscription.
        this._mapCellsInView.CollectionChanged -= a_callback;
    }
    
    /// <summary>
    /// Registers a notification callback for army collection changes.
    /// </summary>
    public void AddArmiesListener(
        System.EventHandler<CollectionChangedEventArgs> a_callback
    )
    {
        // Attaches to the army dictionary, which changes through _UpdateMapArmies, _AddArmy,
        // _RemoveArmy, OnUpdate and the clears in IsEnabled and ResetViewBounds.
        this._armiesInView.CollectionChanged += a_callback;
    }
    
    /// <summary>
    /// Removes a notification callback for army collection changes.
    /// </summary>
    public void RemoveArmiesListener(
        System.EventHandler<CollectionChangedEventArgs> a_callback
    )
    {
        // As with map cells, removal matches on method and target, so the same callback passed to
        // AddArmiesListener detaches it.
        this._armiesInView.CollectionChanged -= a_callback;
    }
    
    /// <summary>
    /// Gets or sets the rectangle bounding box of the current view.
    /// </summary>
    public Rectangle ViewRect
    {
        // Returns the stored rectangle; ResetViewBounds writes the backing field directly without
        // rebuilding or notifying.
        get
        {
            return this._viewRect;
        }
        // Every assignment rebuilds, even when the new rectangle equals the old one.
        set
        {
            // Set the rectangle.
            this._viewRect = value;
            
            // Update the contents.
            this.RebuildView();
            
            // Notify changes.
            this._NotifyPropertyChanged(
                MessageFactory.LookupString(1648916949)
            );
        }
    }
    
    /// <summary>
    /// Gets or sets the army that is target of world map tracking.
    /// </summary>
    public Army TrackingArmy
    {
        // Read by _UpdateMapCellsWithMarchingArmy, where the tracked army always gets a march line
        // regardless of the view.
        get
        {
            return this._trackingArmy;
        }
        // Only the army collection is refreshed here; march-line cells that also read the tracked
        // army are rebuilt on the next _UpdateMapCells call.
        set
        {
            // Only set if different.
            if (this._trackingArmy != value)
            {
                // Record the army.
                this._trackingArmy = value;

                // Update the contents.
                this._UpdateMapArmies();
            }
        }
    }
    
    /// <summary>
    /// Gets the collection of map cells that are in the current view.
    /// </summary>
    public ICollection<MapCell> MapCellsInView
    {
        // Callers get the dictionary's Values collection, filled by _UpdateMapCells and the
        // map-cell event handlers.
        get
        {
            // Return all the values in the map cells in view.
            return this._mapCellsInView.Values;
        }
    }
    
    /// <summary>
    /// Gets the collection of armies that are in the current view.
    /// </summary>
    public ICollection<Army> ArmiesInView
    {
        // Filled by _UpdateMapArmies, _AddArmy and the marching-army pass run each update.
        get
        {
            // Return all the values in the armies in view.
            return this._armiesInView.Values;
        }
    }
    
    /// <summary>
    /// Updates the marching armies in view and the report events.
    /// </summary>
    public void OnUpdate()
    {
        // Lock it!
        lock (this._armiesInView)
        {
            // Update the deploying armies.
            this._UpdateDeployingArmies(this._armiesInView);
        }
        
        // Update events with deadline.
        if (PlayerState.Current.Continent.IsTutorial == false)
        {
            // The lock above is the one _UpdateMapArmies, _AddArmy and _RemoveArmy take, so the
            // per-update pass that adds marching armies entering the view and drops those leaving
            // it cannot interleave with them; report deadlines are skipped while the player's
            // current continent is a tutorial one.
            PlayerState.Current.Report.UpdateReportEvent();
        }
    }

    /// <summary>
    /// Reloads the continents, armies and map cells in view.
    /// </summary>
    public void RebuildView()
    {
        // Runs first because both later steps iterate _continentsInView, and because it disposes
        // loaders of continents that left the view before any block is fetched.
        this._UpdateMapContinents();
        // Block loaders that this step creates through _GetWorldBlockAt are found again by key in
        // _UpdateMapCells, so the cell pass reuses them.
        this._UpdateMapArmies();
        // Rebuilds cells last, including march lines drawn from the marching armies of the
        // continents chosen above.
        this._UpdateMapCells();
    }

    /// <summary>
    /// Shows the continent of the main city only and clears the loaded blocks.
    /// </summary>
    public void RefreshContinentStates()
    {
        // Walks every continent of the bundle, not only those in view.
        for (int i = 0; i < BundleOffer.Current.Continents.Length; ++i) {
            // The main city's continent is shown through the overload taking true; every other
            // continent is hidden.
            if (BundleOffer.Current.Continents[i].ID == PlayerState.Current.MainCity.Continent.ID) {
                BundleOffer.Current.Continents[i].ShowContinentInfo(true);
            } else {
                BundleOffer.Current.Continents[i].HideContinentInfo();
            }
        }

        // Disposes every loader and empties all view collections, so the view stays empty until
        // the next RebuildView or ViewRect assignment.
        this._ClearActiveBlocks();
    }

    /// <summary>
    /// Disposes all the loaded blocks and clears the objects in view.
    /// </summary>
    private void _ClearActiveBlocks()
    {
        // Only the loader table is locked; the view collections below are cleared outside this
        // lock.
        lock (this._activeBlocks) {
            foreach (BlockLoader block in this._activeBlocks.Values) {
                // Handlers are detached before Dispose so the manager stops receiving collection
                // events from a loader it is discarding.
                block.RemoveMapCellsHandler(new System.EventHandler<CollectionChangedEventArgs>(this._MapCellItemChanged));
                block.RemoveArmiesHandler(new System.EventHandler<CollectionChangedEventArgs>(this._ArmyItemChanged));
                block.Dispose();
            }
            // The table is cleared after the loop because a dictionary cannot be changed while its
            // Values are enumerated.
            this._activeBlocks.Clear();
        }
        // Continents are emptied too, so later army and cell passes see nothing until
        // _UpdateMapContinents runs again.
        this._continentsInView.Clear();
        this._mapCellsInView.Clear();
        this._armiesInView.Clear();
    }

    /// <summary>
    /// Resets the view rectangle and the objects in view.
    /// </summary>
    public void ResetViewBounds()
    {
        // Create view rectangle.
        this._viewRect = new Rectangle {
            // Specify view rect attributes.
            X = BundleOffer.Current.LoadingSectionWidth * Continent.Current.StartSectionX,
            Y = BundleOffer.Current.LoadingSectionHeight * Continent.Current.StartSectionY,
            Width = 0,
            Height = 0
        };
        
        // Clear the objects.
        this._continentsInView.Clear();
        // The rectangle above starts at the current continent's start section scaled to world
        // units, for example a loading section width of 512 and StartSectionX 3 give X 1536, and
        // has zero size until ViewRect is assigned. Only the view collections are cleared; cached
        // block loaders remain in _activeBlocks.
        this._mapCellsInView.Clear();
        this._armiesInView.Clear();
    }

    /// <summary>
    /// Selects the map cell of the given army.
    /// </summary>
    /// <param name="a_army">The army to select.</param>
    public void SelectArmyCell(Army a_army)
    {
        // Uses the army's display location and passes the army itself, so _GetArmyAt prefers that
        // army over any nearby one.
        this.SelectedMapCell = this._GetMapCellAt(
            a_army.CurrentDisplayLocation,
            a_army
        );
    }

    /// <summary>
    /// Selects the map cell at the given location.
    /// </summary>
    /// <param name="a_location">The location to select.</param>
    public void SelectCellAt(Vector2 a_location)
    {
        // Goes through FindCellAt, which passes no army, so the army of the selected cell is
        // chosen by distance.
        this.SelectedMapCell = this.FindCellAt(
            a_location
        );
    }

    /// <summary>
    /// Gets the map cell at a specified location.
    /// </summary>
    /// <param name="a_location">The location.</param>
    /// <returns>
    /// The <see cref="MapCell" /> object at the map coordinates specified.
    /// </returns>
    public MapCell FindCellAt(Vector2 a_location)
    {
        // Returns null only when no continent lies at the location; otherwise it returns a cell
        // from view or a synthetic one. The chosen cell's Army and Lord fields may be rewritten as
        // a side effect.
        return this._GetMapCellAt(a_location, null);
    }

    /// <summary>
    /// Gets the map cell at the given location and army.
    /// </summary>
    /// <param name="a_location">The location at which to find map cell.</param>
    /// <param name="a_army">The army which can be found in the map cell.</param>
    /// <returns>The <see cref="MapCell" /> instance if successful, <c>null</c> otherwise.</returns>
    private MapCell _GetMapCellAt(Vector2 a_location, Army a_army)
    {
        // Create a variable to hold found map cell.
        MapCell foundMapCell = null;
        
        // Get the current continent.
        Continent continent = BundleOffer.Current.GetContinentAt((int)a_location.x, (int)a_location.y);

        // The location is truncated to integers to find a continent; with no continent the method
        // returns null without touching any cell.
        if (continent != null) {
            // Converts the world location to coordinates local to the continent, which is how
            // cells in view store X and Y.
            Vector2 mapPosition = continent.GetMapPosition(a_location);
            // This overload never returns null: with no match it builds a fresh type 0 cell at the
            // truncated position.
            foundMapCell = this._GetMapCellAt(continent, mapPosition);

            // The found cell is passed on so _GetSelectedArmyWith can match idle armies to its
            // position and rank armies by its Lord.
            Army selectedArmy = this._GetArmyAt(foundMapCell, continent, mapPosition, a_army);

            // A marching army is attached to a new synthetic cell rather than to the stored one,
            // unless the stored cell is of type 22 or a throne, which keep their own contents.
            if (selectedArmy != null && selectedArmy.IsMarching == true) {
                // For type 22 or throne cells the found cell is returned unchanged and the
                // marching army is not attached.
                if (foundMapCell != null && (foundMapCell.Type == 22 || foundMapCell.IsThrone))  {
                    // Not update target map cell.
                } else {
                    // The synthetic cell sits at the truncated local position on the same
                    // continent and carries the marching army.
                    foundMapCell = MapCell.Create(0, (int)mapPosition.x, (int)mapPosition.y, 1, continent.ID);
                    foundMapCell.Army = selectedArmy;
                }
            } else if (foundMapCell.Type == 8) {
                foundMapCell.Army = null;
            } else {
                // Any other cell takes the selected army, which may be null and then clears an
                // army set by an earlier lookup on this shared cell.
                foundMapCell.Army = selectedArmy;
            }
            // Fills a missing Lord from the army's lord; an existing Lord is never overwritten
            // here.
            if (foundMapCell.Army != null && foundMapCell.Lord == null) {
                foundMapCell.Lord = foundMapCell.Army.Lord;
            }
        }
        
        // Return found map cell.
        return foundMapCell;
    }

    /// <summary>
    /// Checks whether the area around the map cell is free for the main city.
    /// </summary>
    public bool IsSiteClear(MapCell a_mapCell)
    {
    	// Without a throne the check covers the 3 by 3 area centred on the cell, offsets -1 to 1.
    	int unitSize = 1;
    	// With a throne the footprint grows to GiftMaxTier cells and its corner moves up-left by
    	// half that size.
    	if (PlayerState.Current.MainCity.HasThrone == true) {
            // For example a GiftMaxTier of 3 on cell (10,10) gives unitSize 3 and an anchor of
            // (9,9) after the integer halving below.
            unitSize = ConfigData.Current.GiftMaxTier;
            // The anchor is looked up through FindCellInContinent, so a position with no cell in
            // view still yields a synthetic cell to measure from.
            a_mapCell = MapViewManager.Instance.FindCellInContinent(a_mapCell.Continent, new Vector2(a_mapCell.X - (unitSize / 2), a_mapCell.Y - (unitSize / 2)));
    	}

    	// Starts clear and turns false at the first blocking cell; both loop conditions stop as
    	// soon as that happens.
    	bool result = true;
    	// Scans offsets -1 to unitSize, a ring one cell wide around the footprint; with the anchor
    	// (9,9) and size 3 that covers cells 8 to 12 on each axis.
    	for (int i = -1; i <= unitSize && result == true; ++i) {
    		for (int j = -1; j <= unitSize && result == true; ++j) {
    			// Positions without a cell in view come back as fresh type 0 cells, so only cells
    			// loaded into view can block.
    			MapCell mapCell = MapViewManager.Instance.FindCellInContinent(a_mapCell.Continent, new Vector2(a_mapCell.X + i, a_mapCell.Y + j));
    			if (mapCell != null) {
    				// A type 1 or type 22 cell anywhere in the scanned area blocks the site unless
    				// it belongs to the player's main city.
    				if (mapCell.Type == 1 || mapCell.Type == 22) {
    					if (mapCell.CityID != PlayerState.Current.MainCity.ID) {
    						result = false;
    					}
    				}
    				// Inside the footprint itself, offsets 0 to unitSize minus 1, a throne site
    				// also needs every cell to be type 0 with no owner; the outer ring only
    				// applies the city check.
    				if (PlayerState.Current.MainCity.HasThrone == true && (0 <= i && i < unitSize && 0 <= j && j < unitSize)) {
    					if (mapCell.Type != 0 || mapCell.HasOwner == true) {
    						result = false;
    					}
    				}
    			}
    		}
    	}

    	// True when no scanned cell failed either check.
    	return result;
    }

    /// <summary>
    /// Checks that no protected city stands in the block of the map cell.
    /// </summary>
    public bool IsAreaUnprotected(MapCell a_mapCell)
    {
        // Without a throne the area always counts as unprotected and no cell is examined.
        bool result = true;
        if (PlayerState.Current.MainCity.HasThrone == true) {
        	Continent continent = a_mapCell.Continent;
        	// The block rectangle is in coordinates local to the continent, which are converted
        	// back to world coordinates for each lookup.
        	Rectangle rectangle = continent.GetBlockRectangle(a_mapCell.X, a_mapCell.Y);
        	for (long i = rectangle.xMin; i < rectangle.xMax && result == true; ++i) {
        		for (long j = rectangle.yMin; j < rectangle.yMax && result == true; ++j) {
        			// FindCellAt may rewrite the Army and Lord of each cell it returns, so this
        			// scan has that side effect on cells in view.
        			MapCell mapCell = MapViewManager.Instance.FindCellAt(continent.GetWorldPosition(new Vector2(i, j)));
        			// Only a type 1 cell flagged protected fails the check; the loops stop at the
        			// first one.
        			if (mapCell != null && mapCell.Type == 1 && mapCell.IsProtected == true) {
        				result = false;
        			}
        		}
        	}
        } 
        // True when the player has no throne or no protected type 1 cell lies in the block.
        return result;
    }

    /// <summary>
    /// Gets the map cell at a map position of the given continent.
    /// </summary>
    public MapCell FindCellInContinent(Continent a_continent, Vector2 a_mapPosition)
    {
        return this._GetMapCellAt(a_continent, a_mapPosition);
    }

    /// <summary>
    /// Checks whether a map position is inside the continent and not taken by others.
    /// </summary>
    public bool IsPointFree(Continent a_continent, Vector2 a_mapPosition)
    {
    	// The position must lie in the half-open range from 0 up to the continent's width and
    	// height, so x equal to Width is already outside.
    	bool result = 0f <= a_mapPosition.x && a_mapPosition.x < a_continent.BoundingBox.Width &&
    	              0f <= a_mapPosition.y && a_mapPosition.y < a_continent.BoundingBox.Height;

        // Only cells in view are checked, so occupation outside the loaded view is not seen.
        if (result == true) {
            foreach (MapCell mapCell in MapCellsInView) {
                // A cell blocks the point only when it is on the same continent, contains the
                // point and is not owned by the current player; the player's own cells never
                // block.
                if (mapCell.Continent.ID == a_continent.ID &&
                    mapCell.Contains(a_mapPosition) == true &&
                    mapCell.IsOwnedBy(PlayerState.Current) == false) {
                	
                	result = false;
                	break;
                }
            }
        }

        // The army check runs only when no cell already blocked the point.
        if (result == true) {
	        foreach (Army army in ArmiesInView) {
	            LocatedPointF point = army.CurrentMapPoint;
	            // Positions are compared after truncation, so a point at (4.7, 9.2) and an idle
	            // foreign army at (4.1, 9.9) both map to (4,9) and the point is taken; marching
	            // armies are ignored.
	            if (point.Map.ID == a_continent.ID &&
                    army.IsMarching == false &&
	                (int)a_mapPosition.x == (int)point.X &&
	                (int)a_mapPosition.y == (int)point.Y &&
	                army.IsOwnedBy(PlayerState.Current) == false) {
	            	
	            	result = false;
	            	break;
	            }
	        }
	    }
        
        // True only when the position is inside the continent and no foreign cell or idle foreign
        // army occupies it.
        return result;
    }

    /// <summary>
    /// Checks whether an idle army stands on a map cell that is under attack.
    /// </summary>
    public bool IsArmyUnderAttack(Army a_army)
    {
        // Defaults to false, which is also the answer for any army that is not idle.
        bool result = false;
        // Only idle armies are checked, using CurrentLocation rather than the display location
        // used elsewhere.
        if (a_army.State == ArmyState.Idle) {
            MapCell mapCell = this.FindCellAt(a_army.CurrentLocation);
            if (mapCell != null) {
                // The answer comes from the cell under the army, found through FindCellAt with its
                // side effects on Army and Lord.
                result = mapCell.IsUnderAttack;
            }
        }
        return result;
    }

    /// <summary>
    /// Sets the selection flag of the army in the selected map cell.
    /// </summary>
    private void _SetSelectedState(bool a_isSelected)
    {
        // Does nothing when no cell is selected or the selected cell has no army.
        if (this._selectedMapCell != null && this._selectedMapCell.Army != null) {
            this._selectedMapCell.Army.IsSelected = a_isSelected;
        }
    }

    /// <summary>
    /// Chooses between the army selected so far and a compared army.
    /// </summary>
    private Army _GetSelectedArmyWith(Army a_focusArmy, Army a_compareArmy, MapCell a_mapCell, Continent a_continent, Vector2 a_location)
    {
        // This is one fold step: callers pass the winner so far as a_focusArmy and return the new
        // winner.
        if (a_mapCell != null &&
            a_compareArmy != null &&
            a_compareArmy.IsMarching == false) {

            // An idle army competes only when its truncated map point equals the cell's X and Y;
            // otherwise the current winner is kept unchanged.
            LocatedPointF point = a_compareArmy.CurrentMapPoint;
            if ((int)point.X != a_mapCell.X ||
                (int)point.Y != a_mapCell.Y) {

                return a_focusArmy;
            }
        }

        // Marching armies, and idle ones on the cell, are then measured by their selection point
        // against the requested location on the same continent.
        LocatedPointF selectionArmyVector = a_compareArmy.SelectionMapPoint;
        // Only armies whose selection point lies within 0.5 of the location qualify at all.
        if (selectionArmyVector.Map.ID == a_continent.ID &&
            DimensionHelper.Distance(a_location, (Vector2)selectionArmyVector) <= 0.5f) {

            // The first qualifying army wins when nothing was chosen yet.
            if (a_focusArmy == null) {
                a_focusArmy = a_compareArmy;
            } else if (a_compareArmy.IsOwnedBy(a_mapCell.Lord)) {
                if (a_focusArmy.IsOwnedBy(a_mapCell.Lord)) {
                    if (DimensionHelper.Distance(a_location, (Vector2)selectionArmyVector) < DimensionHelper.Distance(a_location, (Vector2)a_focusArmy.SelectionMapPoint)) {
                        a_focusArmy = a_compareArmy;
                    }
                } else {
                    a_focusArmy = a_compareArmy;
                }
            } else {
                // A foreign army replaces only a foreign winner, and only when strictly closer;
                // for example a Lord-owned winner at 0.4 keeps its place against a foreign army at
                // 0.1.
                if (a_focusArmy.IsOwnedBy(a_mapCell.Lord) == false &&
                    DimensionHelper.Distance(a_location, (Vector2)selectionArmyVector) < DimensionHelper.Distance(a_location, (Vector2)a_focusArmy.SelectionMapPoint)) {

                    a_focusArmy = a_compareArmy;
                }
            }
        }

        // Ties keep the earlier army, so enumeration order decides between equally distant
        // candidates.
        return a_focusArmy;
    }

    /// <summary>
    /// Finds the army to select at the given location.
    /// </summary>
    private Army _GetArmyAt(MapCell a_mapCell, Continent a_continent, Vector2 a_location, Army a_army)
    {
        // Stays null unless an explicit army or a candidate near the location is found.
        Army selectedArmy = null;
        if (a_army != null) {
            // An explicitly given army is looked up by ID in view first, so the instance stored in
            // view is returned rather than the one passed in.
            if (this._armiesInView.ContainsKey(a_army.ArmyID) == true) {
                selectedArmy = this._armiesInView[a_army.ArmyID];
            } else {
                // An army not in view is searched for among the report's deployed armies, again by
                // ID.
                foreach (Army army in PlayerState.Current.Report.ArmiesInDeployed) {
                    if (army.ArmyID == a_army.ArmyID) {
                        selectedArmy = army;
                        break;
                    }
                }
            }
        }
        // Without an explicit match, every army in view is folded through _GetSelectedArmyWith.
        if (selectedArmy == null) {
            foreach (Army compareArmy in this._armiesInView.Values) {
                selectedArmy = this._GetSelectedArmyWith(selectedArmy, compareArmy, a_mapCell, a_continent, a_location);
            }
            // Deployed armies from the report are only considered when no army in view qualified.
            if (selectedArmy == null) {
                foreach (Army deployingArmy in PlayerState.Current.Report.ArmiesInDeployed) {
                    selectedArmy = this._GetSelectedArmyWith(selectedArmy, deployingArmy, a_mapCell, a_continent, a_location);
                }
            }
        }

 		// May be null when nothing qualifies; _GetMapCellAt then assigns null to the cell's Army
 		// for most cell types.
 		return selectedArmy;   		
    }

    /// <summary>
    /// Finds the selectable map cell in view at a map position of the continent.
    /// </summary>
    private MapCell _GetMapCellAt(Continent a_continent, Vector2 a_location)
    {
        // Only cells in view on the same continent, touching the location and marked selectable
        // are candidates.
        MapCell foundMapCell = null;
        foreach (MapCell mapCell in this._mapCellsInView.Values) {
            if (mapCell.Continent.ID == a_continent.ID &&
                mapCell.TouchContains(a_location) == true &&
                mapCell.Info.IsSelectable == true) {

                // Cells on a wall block are skipped unless they are of type 8.
                if (a_continent.IsWallBlock(mapCell.X, mapCell.Y) == true && mapCell.Type != 8) {
                    continue;
                } else if (foundMapCell != null && foundMapCell.Info.IsTerrain == true) {
                    // A terrain winner is replaced by any later match, so other cells take
                    // priority over terrain.
                    foundMapCell = mapCell;
                } else if (foundMapCell == null) {
                    // The first candidate is taken when nothing has been chosen yet.
                    foundMapCell = mapCell;
                }

                // The scan stops at the first non-terrain winner, so the result is the first
                // non-terrain match in enumeration order, or else the last terrain match.
                if (foundMapCell.Info.IsTerrain == false) {
                    break;
                }
            }
        }

        // With no candidate a type 0 cell is made at the truncated location, so callers always get
        // a cell.
        if (foundMapCell == null) {
            foundMapCell = MapCell.Create(0, (int)a_location.x, (int)a_location.y, 1, a_continent.ID);
        }
        // The returned cell is shared with _mapCellsInView unless it was just created above.
        return foundMapCell;
    }

    /// <summary>
    /// Updates the continents of an army for its current continent.
    /// </summary>
    public void RefreshArmyContinent(Army a_army)
    {
        // Uses the army's own continent as the target, which also runs the cross-continent sync
        // below.
        this.MoveArmyToContinent(a_army, a_army.Continent.ID);
    }

    /// <summary>
    /// Updates the blocks and marching lists holding an army for the given continent.
    /// </summary>
    /// <param name="a_army">The army to update.</param>
    /// <param name="a_continentId">The id of the continent.</param>
    public void MoveArmyToContinent(Army a_army, string a_continentId)
    {
        // Holds the loaded block at the army's Affected position, if any.
        MapBlock block;
        Continent targetContinent;
        Continent continent = a_army.Continent;
        // The target continent is looked up by ID; if it or the army's current continent is
        // missing, the method does nothing.
        targetContinent = BundleOffer.Current.GetContinentBy(a_continentId);
        if (continent != null && targetContinent != null) {
            block = null;
            // The loaded-blocks-only overload is used, so no new loader is created here and an
            // unloaded block yields null.
            if (a_army.Affected != null) {
                block = this._GetWorldBlockAt(continent, (int)a_army.Affected.X, (int)a_army.Affected.Y);
            }
            // The army is dropped from view first; the _UpdateMapArmies call at the end puts it
            // back if it belongs there.
            this._armiesInView.Remove(a_army.ArmyID);
            // States not listed in either switch are only removed from view before the rebuild.
            switch (a_army.State) {
            // Moving armies leave the block's stationary list and are kept in the target's
            // marching list only while the target is among their affected continents.
            case ArmyState.Marching:
            case ArmyState.Returning:
            case ArmyState.Gathering:
            case ArmyState.Reinforcing:
            case ArmyState.Scouting:
                if (block != null) {
                    block.Armies.RemoveItem(a_army);
                }
                if (a_army.AffectedContinents.Contains(targetContinent)) {
                    targetContinent.MarchingArmies.UpdateItem(a_army);
                } else {
                    targetContinent.MarchingArmies.RemoveItem(a_army);
                }
                break;
            // An arrived army leaves both lists, and when its target is a type 1 cell a selection
            // update is queued if it is the selected army.
            case ArmyState.Arrived:
                if (block != null) {
                    block.Armies.RemoveItem(a_army);
                }
                targetContinent.MarchingArmies.RemoveItem(a_army);
                if (a_army.Target != null && a_army.Target.Type == 1) {
                    this._RemoveArmySelection(a_army);
                }
                break;
            // An idle army is kept in its block's list and removed from the target's marching
            // list.
            case ArmyState.Idle:
                if (block != null) {
                    block.Armies.UpdateItem(a_army);
                }
                targetContinent.MarchingArmies.RemoveItem(a_army);
                break;
            }
            // When the target is the army's own continent, every other affected continent's
            // marching list is synced too, so a march crossing continents shows on each of them.
            if (continent.ID == a_continentId) {
                HashSet<Continent> affectedContinents = a_army.AffectedContinents;
                foreach (Continent affected in affectedContinents) {
                    if (affected.ID != continent.ID) {
                        switch (a_army.State) {
                        case ArmyState.Marching:
                        case ArmyState.Returning:
                        case ArmyState.Gathering:
                        case ArmyState.Reinforcing:
                        case ArmyState.Scouting:
                            // Moving states are updated in each other affected continent's
                            // marching list.
                            affected.MarchingArmies.UpdateItem(a_army);
                            break;
                        default:
                            // Any other state is removed from those lists.
                            affected.MarchingArmies.RemoveItem(a_army);
                            break;
                        }
                    }
                }
            }
            // Armies are rebuilt before cells so the march-line pass reads the updated marching
            // lists; the army report is refreshed last.
            this._UpdateMapArmies();
            this._UpdateMapCells();
            PlayerState.Current.Report.UpdateArmyReport();
        }
    }

    /// <summary>
    /// Applies a change to a map cell in its loaded block.
    /// </summary>
    /// <param name="a_mapCell">The changed map cell.</param>
    /// <param name="a_changeType">The kind of change.</param>
    public void UpdateCellState(MapCell a_mapCell, int a_changeType)
    {
        // A cell without a continent is ignored.
        Continent continent = a_mapCell.Continent;
        if (continent != null) {
            // Only an already loaded block is changed; if the cell's block has no loader, the
            // change is dropped.
            MapBlock block = this._GetWorldBlockAt(continent, a_mapCell.X, a_mapCell.Y);
            if (block != null) {
                // The change type is only stamped on the cell when the cell overlaps the current
                // view.
                if (this.ViewRect.IsOverlapped(a_mapCell.MapBoundingBox) == true) {
                    a_mapCell.ChangeType = a_changeType;
                }
                // Change types 1 and 2 store the cell through UpdateItem; type 3 removes it; any
                // other value stores nothing.
                switch (a_changeType) {
                case 1:
                case 2:
                    block.MapCells.UpdateItem(a_mapCell);
                    break;
                case 3:
                    {
                        // When the block holds a cell under the same ItemID, the stored cell takes
                        // the new change type before removal.
                        MapCell existingMapCell = block.MapCells[a_mapCell.ItemID];
                        if (existingMapCell != null) {
                            existingMapCell.ChangeType = a_mapCell.ChangeType;
                        }
                        // Removal goes through the block's collection, whose events reach
                        // _MapCellItemChanged.
                        block.MapCells.RemoveItem(a_mapCell);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Creates a new map cell at the given location.
    /// </summary>
    private MapCell _CreateMapCellAt(
        Vector2 a_location,
        int a_type,
        int a_level,
        string a_objectId
    )
    {
        // Create a variable to write the map cell.
        MapCell mapCell = null;
        
        // Get the current continent.
        Continent continent = BundleOffer.Current.GetContinentAt((int)a_location.x, (int)a_location.y);

        // Returns null when no continent lies at the truncated location.
        if (continent != null) {
	        // Get local coordinates.
	        Vector2 coordinates = continent.GetMapPosition(
	            a_location
	        );
	        
	        // Create new map cell.
	        mapCell = MapCell.Create(
                a_type,
                (int)coordinates.x,
                (int)coordinates.y,
                1,
                continent.ID
            );

            // Set the map cell id.
            mapCell.MapCellID += a_objectId;

            // Set the level.
            mapCell.Level = a_level;
            // Stamped with the current UTC time; AddTimedCellAt moves this forward after creation.
            mapCell.LastUpdate = System.DateTime.UtcNow;
		}
        
        // Return the map cell.
        return mapCell;
    }

    /// <summary>
    /// Adds a new map cell at the given location.
    /// </summary>
    public void AddCellAt(Vector2 a_location, int a_type, int a_level, string a_objectId)
    {
        // Adds the cell with change type 1, which goes through UpdateItem on its block.
        MapCell mapCell = this._CreateMapCellAt(a_location, a_type, a_level, a_objectId);
        if (mapCell != null) {
            // Nothing is stored when the location has no continent or the cell's block is not
            // loaded.
            this.UpdateCellState(mapCell, 1);
        }
    }

    /// <summary>
    /// Adds a map cell at the given location that is removed again after a second.
    /// </summary>
    public void AddTimedCellAt(Vector2 a_location, int a_type, int a_level, string a_objectId)
    {
        // Built the same way as in AddCellAt before the timestamp changes.
        MapCell mapCell = this._CreateMapCellAt(a_location, a_type, a_level, a_objectId);
        if (mapCell != null) {
            // LastUpdate is set one second ahead of now.
            mapCell.LastUpdate = System.DateTime.UtcNow.AddSeconds(1d);
            // Passed with change type 3, the branch in UpdateCellState that copies the change type
            // onto any stored cell with the same ItemID and removes the cell from its block.
            this.UpdateCellState(mapCell, 3);
        }
    }

    /// <summary>
    /// Unregisters updates and releases the collections.
    /// </summary>
    protected override void _DisposeInternal()
    {
        // Unregistered first so no update callback runs while the collections are being torn down.
        UpdateManager.UnregisterCallback(
            this,
            UpdateManager.UpdateGroup.Long
        );
        // Detaches and disposes every loader and clears the view collections before the
        // dictionaries themselves are released.
        this._ClearActiveBlocks();
        // Each dictionary field is passed by reference to PrefabUtils.ReleaseObject.
        PrefabUtils.ReleaseObject(ref this._armiesInView);
        PrefabUtils.ReleaseObject(ref this._mapCellsInView);
        // The base disposal runs last, after this manager's own resources are gone.
        base._DisposeInternal();
    }

    /// <summary>
    /// Adds the registered location marks in view.
    /// </summary>
    private void _UpdateMapCellsWithGuildPlots(Dictionary<string, MapCell> a_mapCellsToAdd)
    {
        // Holds the id suffix built for each plot.
        string testId;
        
        // Update registered marks.
        for (int i = 0; i < PlayerState.Current.Marks.RegisteredGuildPlots.Count; ++i) {
            // Plot coordinates are local to the continent named by ContinentCode.
            MapLocationLink block = PlayerState.Current.Marks.RegisteredGuildPlots[i];
            // Plots whose continent code matches no continent are skipped.
            Continent continent = BundleOffer.Current.GetContinentBy(block.ContinentCode);
            if (continent != null) {
                // A plot is shown only when its position, converted to world coordinates, lies
                // inside the view.
                if (this._viewRect.Contains(continent.GetWorldPosition(new Vector2(block.X, block.Y))) == true) {
                    // Each plot becomes a type 15 cell whose fourth argument is the plot's Type
                    // plus one.
                    MapCell mapCell = MapCell.Create(
                        15,
                        block.X,
                        block.Y,
                        block.Type + 1,
                        block.ContinentCode
                    );
                    // The suffix includes the plot Id, and Dictionary.Add throws on a repeated
                    // key, so two plots sharing an Id would throw here.
                    testId = string.Format("/IdBlock{0}", block.Id);
                    mapCell.MapCellID += testId;
                    // These cells are keyed by MapCellID, whereas block cells and border cells are
                    // keyed by Key.
                    a_mapCellsToAdd.Add(mapCell.MapCellID, mapCell);
                }
            }
        }
    }

    /// <summary>
    /// Adds a border icon map cell.
    /// </summary>
    private void _AddBorderCell(Dictionary<string, MapCell> a_mapCellsToAdd, Continent continent, long x, long y, int a_icon, string a_listString)
    {
        // Callers pass world coordinates; the cell is stored with coordinates local to the
        // continent.
        Vector2 mapPosition = continent.GetMapPosition(new Vector2(x, y));
        // Border cells are all of type 12, with the icon passed as the fourth argument.
        MapCell mapCell = MapCell.Create(
            12,
            (int)mapPosition.x,
            (int)mapPosition.y,
            a_icon,
            continent.ID
        );
        
        // The suffix combines the icon and the list string, so markers at one position differ only
        // when their icon or list string differs.
        mapCell.MapCellID += string.Format("/TestBorderBlock{0}/{1}", a_icon, a_listString);
        // Dictionary.Add throws on a repeated key, so two passes placing the same icon and list
        // string at one position would throw.
        a_mapCellsToAdd.Add(mapCell.Key, mapCell);
    }

    /// <summary>
    /// Update guild border block
    /// </summary>
    private void _UpdateGuildBorderBlock(Dictionary<string, MapCell> a_mapCellsToAdd)
    {
        // Continents with no guild area or no bounds are skipped.
        for (int i = 0; i < this._continentsInView.Count; ++i) {
            if (this._continentsInView[i].GuildArea != null && this._continentsInView[i].GuildArea.Bounds != null) {
                // The guild bounds are in sections; scaling by section width and height turns them
                // into units local to the continent.
                Rectangle viewRectangle = new Rectangle(this._continentsInView[i].GuildArea.Bounds);
                viewRectangle.Scale(this._continentsInView[i].SectionWidth, this._continentsInView[i].SectionHeight);
                // The scaled rectangle is offset by the continent's origin inside the inner
                // overload.
                this._UpdateGuildBorderBlock(a_mapCellsToAdd, this._continentsInView[i], viewRectangle);
            }
        }
    }

    /// <summary>
    /// Update guild border block
    /// </summary>
    private void _UpdateGuildBorderBlock(Dictionary<string, MapCell> a_mapCellsToAdd, Continent a_continent, Rectangle a_rectangle)
    {
        // Empty rectangles draw nothing.
        if (a_rectangle.Width > 0 && a_rectangle.Height > 0) {
            // Both vertical edges are drawn only when the rectangle does not start at x 0.
            if (a_rectangle.Left > 0) {
                // An edge is drawn only when its world x lies strictly inside the view's
                // horizontal span.
                if (this._viewRect.Left < a_continent.BoundingBox.X + a_rectangle.Left && a_continent.BoundingBox.X + a_rectangle.Left < this._viewRect.Right) {
                    long currentX = a_continent.BoundingBox.X + a_rectangle.Left;
                    // The edge runs from the rectangle's top to bottom in world units, clipped to
                    // the view below.
                    long startY = a_continent.BoundingBox.Y + a_rectangle.Top;
                    long endY = a_continent.BoundingBox.Y + a_rectangle.Bottom;
                    startY = Math.Max(startY, this._viewRect.Top);
                    endY = Math.Min(endY, this._viewRect.Bottom);
                    // The start is snapped down to a multiple of 4 so markers line up between
                    // rebuilds; for example a clipped start of 110 becomes 108, giving markers at
                    // 108, 112 and so on.
                    startY = (startY / 4) * 4;
                    // Markers are placed every 4 units while below the clipped bottom.
                    for (long currentY = startY;currentY < endY; currentY += 4) {
                        this._AddBorderCell(
                            a_mapCellsToAdd,
                            a_continent,
                            currentX,
                            currentY,
                            8,
                            "ColIcon"
                        );
                    }
                }
                // The right edge uses the same icon 8 and the same clipping and snapping as the
                // left edge.
                if (this._viewRect.Left < a_continent.BoundingBox.X + a_rectangle.Right && a_continent.BoundingBox.X + a_rectangle.Right < this._viewRect.Right) {
                    long currentX = a_continent.BoundingBox.X + a_rectangle.Right;
                    long startY = a_continent.BoundingBox.Y + a_rectangle.Top;
                    long endY = a_continent.BoundingBox.Y + a_rectangle.Bottom;
                    startY = Math.Max(startY, this._viewRect.Top);
                    endY = Math.Min(endY, this._viewRect.Bottom);
                    startY = (startY / 4) * 4;
                    // Markers repeat every 4 units on the right edge too.
                    for (long currentY = startY;currentY < endY; currentY += 4) {
                        this._AddBorderCell(
                            a_mapCellsToAdd,
                            a_continent,
                            currentX,
                            currentY,
                            8,
                            "ColIcon"
                        );
                    }
                }
            }
            // Both horizontal edges are drawn only when the rectangle does not start at y 0.
            if (a_rectangle.Top > 0) {
                // The top edge is drawn only when its world y lies strictly inside the view's
                // vertical span.
                if (this._viewRect.Top < a_continent.BoundingBox.Y + a_rectangle.Top && a_continent.BoundingBox.Y + a_rectangle.Top < this._viewRect.Bottom) {
                    long currentY = a_continent.BoundingBox.Y + a_rectangle.Top;
                    long startX = a_continent.BoundingBox.X + a_rectangle.Left;
                    long endX = a_continent.BoundingBox.X + a_rectangle.Right;
                    startX = Math.Max(startX, this._viewRect.Left);
                    endX = Math.Min(endX, this._viewRect.Right);
                    // The clipped start x is snapped down to a multiple of 4, as for the vertical
                    // edges.
                    startX = (startX / 4) * 4;
                    // Horizontal edges use icon 5.
                    for (long currentX = startX;currentX < endX; currentX += 4) {
                        this._AddBorderCell(
                            a_mapCellsToAdd,
                            a_continent,
                            currentX,
                            currentY,
                            5,
                            "ColIcon"
                        );
                    }
                }
                // The bottom edge follows the same rule as the top edge at the rectangle's bottom.
                if (this._viewRect.Top < a_continent.BoundingBox.Y + a_rectangle.Bottom && a_continent.BoundingBox.Y + a_rectangle.Bottom < this._viewRect.Bottom) {
                    long currentY = a_continent.BoundingBox.Y + a_rectangle.Bottom;
                    long startX = a_continent.BoundingBox.X + a_rectangle.Left;
                    long endX = a_continent.BoundingBox.X + a_rectangle.Right;
                    startX = Math.Max(startX, this._viewRect.Left);
                    endX = Math.Min(endX, this._viewRect.Right);
                    startX = (startX / 4) * 4;
                    // Markers repeat every 4 units along the bottom edge.
                    for (long currentX = startX;currentX < endX; currentX += 4) {
                        this._AddBorderCell(
                            a_mapCellsToAdd,
                            a_continent,
                            currentX,
                            currentY,
                            5,
                            "ColIcon"
                        );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Update wall block
    /// </summary>
    private void _UpdateWallBlock(Dictionary<string, MapCell> a_mapCellsToAdd)
    {
        // Only continents with a border map, faction borders and ShowFactionBorder set are drawn.
        for (int i = 0; i < this._continentsInView.Count; ++i) {
            if (this._continentsInView[i].BorderMap != null && this._continentsInView[i].ShowFactionBorder == true && this._continentsInView[i].BorderMap.FactionBorders != null) {
                // Each faction border rectangle is drawn on its own.
                for (int j = 0; j < this._continentsInView[i].BorderMap.FactionBorders.Length; ++j) {
                    this._UpdateWallBlock(
                        a_mapCellsToAdd,
                        this._continentsInView[i],
                        this._continentsInView[i].BorderMap.FactionBorders[j]
                    );
                }
            }
        }
    }

    /// <summary>
    /// Update outside block border
    /// </summary>
    private void _UpdateOutsideBlockBorder(Dictionary<string, MapCell> a_mapCellsToAdd)
    {
        // Reused for each continent in the loop.
        Rectangle continentRect;
        Continent continent;

        // Walks every continent in view.
        for (int k = 0; k < this._continentsInView.Count; ++k) {
            continent = this._continentsInView[k];
            // Only continents with ShowRegionBorder set get section lines.
            if (continent.ShowRegionBorder == true) {
                continentRect = continent.BoundingBox;

                // The overlap of the continent box and the view is computed in world units.
                long xMin = Math.Max(continentRect.xMin, this._viewRect.xMin);
                long xMax = Math.Min(continentRect.xMax, this._viewRect.xMax);
                long yMin = Math.Max(continentRect.yMin, this._viewRect.yMin);
                long yMax = Math.Min(continentRect.yMax, this._viewRect.yMax);
                // The overlap is moved to continent-local units and snapped to the section grid,
                // the end one section past; with sections of 100, a continent at 1000 and a view
                // from 1250 to 1430, this gives 200 and 500.
                xMin = (xMin - continentRect.xMin) / continent.SectionWidth * continent.SectionWidth;
                xMax = ((xMax - continentRect.xMin) / continent.SectionWidth + 1) * continent.SectionWidth;
                yMin = (yMin - continentRect.yMin) / continent.SectionHeight * continent.SectionHeight;
                yMax = ((yMax - continentRect.yMin) / continent.SectionHeight + 1) * continent.SectionHeight;

                // Both bounds are inclusive, so that example visits sections starting at 200, 300,
                // 400 and 500.
                for (long x = xMin; x <= xMax; x += continent.SectionWidth) {
                    for (long y = yMin; y <= yMax; y += continent.SectionHeight) {
                        // Each section rectangle is local to the continent; the continent origin
                        // is added inside _UpdateOutsideBlock.
                        this._UpdateOutsideBlock(
                            a_mapCellsToAdd,
                            continent,
                            new Rectangle(
                                x,
                                y,
                                continent.SectionWidth,
                                continent.SectionHeight
                            )
                        );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Update outside block
    /// </summary>
    private void _UpdateOutsideBlock(Dictionary<string, MapCell> a_mapCellsToAdd, Continent a_continent, Rectangle a_rectangle)
    {
        // Empty rectangles draw nothing.
        if (a_rectangle.Width > 0 && a_rectangle.Height > 0) {
            // The area is the continent's view-section rectangle scaled into units.
            Rectangle actualRectangle = a_continent.GetViewSectionRectangle().Scale(a_continent.SectionWidth, a_continent.SectionHeight);
            // Moved into world coordinates and shifted inward by one unit, with width and height
            // reduced by two below, so lines on its rim count as outside.
            actualRectangle.X += a_continent.BoundingBox.X + 1;
            actualRectangle.Y += a_continent.BoundingBox.Y + 1;
            actualRectangle.Width -= 2;
            actualRectangle.Height -= 2;
            
            // Left edges are drawn only for sections not starting at x 0.
            if (a_rectangle.Left > 0) {
                // The edge's world x must lie strictly inside the view.
                if (this._viewRect.Left < a_continent.BoundingBox.X + a_rectangle.Left && a_continent.BoundingBox.X + a_rectangle.Left < this._viewRect.Right) {
                    long currentX = a_continent.BoundingBox.X + a_rectangle.Left;
                    long startY = a_continent.BoundingBox.Y + a_rectangle.Top;
                    long endY = a_continent.BoundingBox.Y + a_rectangle.Bottom;
                    startY = Math.Max(startY, this._viewRect.Top);
                    endY = Math.Min(endY, this._viewRect.Bottom);
                    // The clipped start is snapped down to a multiple of 4.
                    startY = (startY / 4) * 4;
                    for (long currentY = startY;currentY < endY; currentY += 4) {
                        // A marker is skipped when it or the next point 4 units further lies
                        // inside the shrunken area, so lines stop at its rim.
                        if (!actualRectangle.Contains(currentX, currentY) &&
                            !actualRectangle.Contains(currentX, currentY + 4)) {
                            // Left section edges use icon 12.
                            this._AddBorderCell(
                                a_mapCellsToAdd,
                                a_continent,
                                currentX,
                                currentY,
                                12,
                                "ColIcon"
                            );
                        }
                    }
                }
            }
            // Top edges are drawn only for sections not starting at y 0.
            if (a_rectangle.Top > 0) {
                // The edge's world y must lie strictly inside the view.
                if (this._viewRect.Top < a_continent.BoundingBox.Y + a_rectangle.Top && a_continent.BoundingBox.Y + a_rectangle.Top < this._viewRect.Bottom) {
                    long currentY = a_continent.BoundingBox.Y + a_rectangle.Top;
                    long startX = a_continent.BoundingBox.X + a_rectangle.Left;
                    long endX = a_continent.BoundingBox.X + a_rectangle.Right;
                    startX = Math.Max(startX, this._viewRect.Left);
                    endX = Math.Min(endX, this._viewRect.Right);
                    // The clipped start x is snapped down to a multiple of 4.
                    startX = (startX / 4) * 4;
                    for (long currentX = startX;currentX < endX; currentX += 4) {
                        // As with left edges, the marker and the next one along must both lie
                        // outside the shrunken area.
                        if (!actualRectangle.Contains(currentX, currentY) &&
                            !actualRectangle.Contains(currentX + 4, currentY)) {
                            // Top section edges use icon 9.
                            this._AddBorderCell(
                                a_mapCellsToAdd,
                                a_continent,
                                currentX,
                                currentY,
                                9,
                                "ColIcon"
                            );
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Update wall block
    /// </summary>
    private void _UpdateWallBlock(Dictionary<string, MapCell> a_mapCellsToAdd, Continent a_continent, Rectangle a_rectangle)
    {
        // Empty faction rectangles draw nothing.
        if (a_rectangle.Width > 0 && a_rectangle.Height > 0) {
            // A rectangle starting at x 0 draws only its right edge; any other draws only its left
            // edge.
            if (a_rectangle.Left == 0) {
                // The edge x must lie strictly inside the view.
                if (this._viewRect.Left < a_continent.BoundingBox.X + a_rectangle.Right && a_continent.BoundingBox.X + a_rectangle.Right < this._viewRect.Right) {
                    long currentX = a_continent.BoundingBox.X + a_rectangle.Right;
                    long startY = a_continent.BoundingBox.Y + a_rectangle.Top;
                    long endY = a_continent.BoundingBox.Y + a_rectangle.Bottom;
                    // The edge's y span must also overlap the view; otherwise nothing is drawn.
                    if (startY < this._viewRect.Bottom && this._viewRect.Top < endY) {
                        startY = Math.Max(startY, this._viewRect.Top);
                        endY = Math.Min(endY, this._viewRect.Bottom);
                        // The clipped start is snapped down to a multiple of 4.
                        startY = (startY / 4) * 4;
                        for (long currentY = startY;currentY < endY; currentY += 4) {
                            // Vertical wall edges use icon 4 with the WallIcon list string.
                            this._AddBorderCell(
                                a_mapCellsToAdd,
                                a_continent,
                                currentX,
                                currentY,
                                4,
                                "WallIcon"
                            );
                        }
                    }
                }
            } else {
                // The left edge of a rectangle not starting at x 0 follows the same clipping
                // rules.
                if (this._viewRect.Left < a_continent.BoundingBox.X + a_rectangle.Left && a_continent.BoundingBox.X + a_rectangle.Left < this._viewRect.Right) {
                    long currentX = a_continent.BoundingBox.X + a_rectangle.Left;
                    long startY = a_continent.BoundingBox.Y + a_rectangle.Top;
                    long endY = a_continent.BoundingBox.Y + a_rectangle.Bottom;
                    // Its y span must overlap the view as well.
                    if (startY < this._viewRect.Bottom && this._viewRect.Top < endY) {
                        startY = Math.Max(startY, this._viewRect.Top);
                        endY = Math.Min(endY, this._viewRect.Bottom);
                        startY = (startY / 4) * 4;
                        // Markers repeat every 4 units.
                        for (long currentY = startY;currentY < endY; currentY += 4) {
                            this._AddBorderCell(
                                a_mapCellsToAdd,
                                a_continent,
                                currentX,
                                currentY,
                                4,
                                "WallIcon"
                            );
                        }
                    }
                }
            }

            // A rectangle starting at y 0 draws only its bottom edge; any other draws only its top
            // edge.
            if (a_rectangle.Top == 0) {
                // The edge y must lie strictly inside the view.
                if (this._viewRect.Top < a_continent.BoundingBox.Y + a_rectangle.Bottom && a_continent.BoundingBox.Y + a_rectangle.Bottom < this._viewRect.Bottom) {
                    long currentY = a_continent.BoundingBox.Y + a_rectangle.Bottom;
                    long startX = a_continent.BoundingBox.X + a_rectangle.Left;
                    long endX = a_continent.BoundingBox.X + a_rectangle.Right;
                    // The edge's x span must overlap the view.
                    if (startX < this._viewRect.Right && this._viewRect.Left < endX) {
                        startX = Math.Max(startX, this._viewRect.Left);
                        endX = Math.Min(endX, this._viewRect.Right);
                        // The clipped start x is snapped down to a multiple of 4.
                        startX = (startX / 4) * 4;
                        for (long currentX = startX;currentX < endX; currentX += 4) {
                            // Horizontal wall edges use icon 1.
                            this._AddBorderCell(
                                a_mapCellsToAdd,
                                a_continent,
                                currentX,
                                currentY,
                                1,
                                "WallIcon"
                            );
                        }
                    }
                }
            } else {
                // The top edge of a rectangle not starting at y 0 follows the same rules.
                if (this._viewRect.Top < a_continent.BoundingBox.Y + a_rectangle.Top && a_continent.BoundingBox.Y + a_rectangle.Top < this._viewRect.Bottom) {
                    long currentY = a_continent.BoundingBox.Y + a_rectangle.Top;
                    long startX = a_continent.BoundingBox.X + a_rectangle.Left;
                    long endX = a_continent.BoundingBox.X + a_rectangle.Right;
                    // Its x span must overlap the view.
                    if (startX < this._viewRect.Right && this._viewRect.Left < endX) {
                        startX = Math.Max(startX, this._viewRect.Left);
                        endX = Math.Min(endX, this._viewRect.Right);
                        startX = (startX / 4) * 4;
                        // Markers repeat every 4 units.
                        for (long currentX = startX;currentX < endX; currentX += 4) {
                            this._AddBorderCell(
                                a_mapCellsToAdd,
                                a_continent,
                                currentX,
                                currentY,
                                1,
                                "WallIcon"
                            );
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Update continent border
    /// </summary>
    private void _UpdateContinentBorder(Dictionary<string, MapCell> a_mapCellsToAdd)
    {
        // Each continent in view gets markers only on edges lying strictly inside the view.
        for (int i = 0; i < this._continentsInView.Count; ++i) {
            Continent continent = this._continentsInView[i];
            Rectangle bounds = continent.BoundingBox;

            // The west edge is drawn at xMin with icon 8 along its whole clipped length.
            if (this._viewRect.xMin < bounds.xMin && bounds.xMin < this._viewRect.xMax) {
                long currentX = bounds.xMin;
                // The view top is snapped down to a multiple of 4 before being clamped to the
                // continent's top, which itself is not snapped.
                long startY = Math.Max(bounds.yMin, this._viewRect.Top / 4 * 4);
                long endY = Math.Min(bounds.yMax, this._viewRect.Bottom);
                for (long currentY = startY; currentY < endY; currentY += 4) {
                    // The list string for continent edges comes from MessageFactory.LookupString.
                    this._AddBorderCell(a_mapCellsToAdd, continent, currentX, currentY, 8, MessageFactory.LookupString(1648981298));
                }
            }
            // The east edge is drawn one unit inside, at xMax minus 1, with icon 6.
            if (this._viewRect.xMin < bounds.xMax && bounds.xMax < this._viewRect.xMax) {
                long currentX = bounds.xMax;
                long startY = Math.Max(bounds.yMin, this._viewRect.Top / 4 * 4);
                long endY = Math.Min(bounds.yMax, this._viewRect.Bottom);
                for (long currentY = startY; currentY < endY; currentY += 4) {
                    // East markers are placed only where no continent lies at xMax, so a shared
                    // edge is drawn only once, as the neighbour's west edge.
                    if (BundleOffer.Current.GetContinentAt((int)currentX, (int)currentY) == null) {
                        this._AddBorderCell(a_mapCellsToAdd, continent, currentX - 1, currentY, 6, MessageFactory.LookupString(1648981298));
                    }
                }
            }
            // The north edge is drawn at yMin with icon 5.
            if (this._viewRect.yMin < bounds.yMin && bounds.yMin < this._viewRect.yMax) {
                long currentY = bounds.yMin;
                // The view left is snapped down to a multiple of 4 before being clamped to the
                // continent's left.
                long startX = Math.Max(bounds.xMin, this._viewRect.Left / 4 * 4);
                long endX = Math.Min(bounds.xMax, this._viewRect.Right);
                for (long currentX = startX; currentX < endX; currentX += 4) {
                    this._AddBorderCell(a_mapCellsToAdd, continent, currentX, currentY, 5, MessageFactory.LookupString(1648981298));
                }
            }
            // The south edge is drawn one unit inside, at yMax minus 1, with icon 7.
            if (this._viewRect.yMin < bounds.yMax && bounds.yMax < this._viewRect.yMax) {
                long currentY = bounds.yMax;
                long startX = Math.Max(bounds.xMin, this._viewRect.Left / 4 * 4);
                long endX = Math.Min(bounds.xMax, this._viewRect.Right);
                for (long currentX = startX; currentX < endX; currentX += 4) {
                    // As on the east side, markers appear only where no continent lies below the
                    // edge.
                    if (BundleOffer.Current.GetContinentAt((int)currentX, (int)currentY) == null) {
                        this._AddBorderCell(a_mapCellsToAdd, continent, currentX, currentY - 1, 7, MessageFactory.LookupString(1648981298));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Update the borders of the guild homeland on continents under guild war.
    /// </summary>
    private void _UpdateGuildUnderWarBlock(Dictionary<string, MapCell> a_mapCellsToAdd)
    {
        // Walks every continent in view.
        for (int i = 0; i < this._continentsInView.Count; ++i) {
            Rectangle rectangle = this._continentsInView[i].BoundingBox;
            // Only continents under guild war that have a border map are drawn.
            if (this._continentsInView[i].IsUnderGuildWar == true && this._continentsInView[i].BorderMap != null) {
                // The overlap is snapped to the section grid in world units, the end one section
                // past; with sections of 100 and an overlap from 1250 to 1430 this gives 1200 and
                // 1500.
                long xMin = Math.Max(rectangle.xMin, this._viewRect.xMin) / this._continentsInView[i].SectionWidth * this._continentsInView[i].SectionWidth;
                long xMax = (Math.Min(rectangle.xMax, this._viewRect.xMax) / this._continentsInView[i].SectionWidth + 1) * this._continentsInView[i].SectionWidth;
                long yMin = Math.Max(rectangle.yMin, this._viewRect.yMin) / this._continentsInView[i].SectionHeight * this._continentsInView[i].SectionHeight;
                long yMax = (Math.Min(rectangle.yMax, this._viewRect.yMax) / this._continentsInView[i].SectionHeight + 1) * this._continentsInView[i].SectionHeight;
                // The end is exclusive here, so that example visits sections at 1200, 1300 and
                // 1400.
                for (long x = xMin; x < xMax; x += this._continentsInView[i].SectionWidth) {
                    for (long y = yMin; y < yMax; y += this._continentsInView[i].SectionHeight) {
                        // Each section is checked on its own against its four neighbours.
                        this._UpdateGuildUnderWarBlock(
                            a_mapCellsToAdd,
                            this._continentsInView[i],
                            x,
                            y
                        );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Update the borders of a guild homeland section.
    /// </summary>
    private void _UpdateGuildUnderWarBlock(Dictionary<string, MapCell> a_mapCellsToAdd, Continent a_continent, long a_x, long a_y)
    {
        // Reused across the four sides below.
        long currentX, currentY;

        // Border-map blocks are addressed by world position minus the continent's MapOffset.
        MapCell2 block = a_continent.BorderMap.GetBlock((int)(a_x - a_continent.MapOffset.X), (int)(a_y - a_continent.MapOffset.Y));
        // Only sections inside the guild homeland draw anything.
        if (block.IsGuildHomeland == true) {
            // The west side is drawn only when its x lies strictly inside the view.
            if (this._viewRect.xMin < a_x && a_x < this._viewRect.xMax) {
                // The neighbour one section to the west is checked; a homeland neighbour means an
                // inner edge, which is not drawn.
                MapCell2 blockBorder = a_continent.BorderMap.GetBlock((int)(a_x - a_continent.MapOffset.X) - a_continent.SectionWidth, (int)(a_y - a_continent.MapOffset.Y));
                if (blockBorder.IsGuildHomeland == false) {
                    currentX = a_x;
                    // The view top is snapped down to a multiple of 4 before clamping to the
                    // section's top.
                    long startY = Math.Max(a_y, this._viewRect.Top / 4 * 4);
                    long endY = Math.Min(a_y + a_continent.SectionHeight, this._viewRect.Bottom);
                    for (currentY = startY; currentY < endY; currentY += 4) {
                        // West sides use icon 4.
                        this._AddBorderCell(a_mapCellsToAdd, a_continent, currentX, currentY, 4, "WallIcon");
                    }
                }
            }
            // The east side sits at the next section's start x, which must lie strictly inside the
            // view.
            if (this._viewRect.xMin < a_x + a_continent.SectionWidth && a_x + a_continent.SectionWidth < this._viewRect.xMax) {
                // The neighbour one section to the east is checked the same way.
                MapCell2 blockBorder = a_continent.BorderMap.GetBlock((int)(a_x - a_continent.MapOffset.X) + a_continent.SectionWidth, (int)(a_y - a_continent.MapOffset.Y));
                if (blockBorder.IsGuildHomeland == false) {
                    currentX = a_x + a_continent.SectionWidth;
                    long startY = Math.Max(a_y, this._viewRect.Top / 4 * 4);
                    long endY = Math.Min(a_y + a_continent.SectionHeight, this._viewRect.Bottom);
                    for (currentY = startY;currentY < endY; currentY += 4) {
                        // East markers sit one unit inside the section, at x minus 1, with icon 2.
                        this._AddBorderCell(
                            a_mapCellsToAdd,
                            a_continent,
                            currentX - 1,
                            currentY,
                            2,
                            "WallIcon"
                        );
                    }
                }
            }
            // The north side is drawn only when its y lies strictly inside the view.
            if (this._viewRect.yMin < a_y && a_y < this._viewRect.yMax) {
                // The neighbour one section above is checked.
                MapCell2 blockBorder = a_continent.BorderMap.GetBlock((int)(a_x - a_continent.MapOffset.X), (int)(a_y - a_continent.MapOffset.Y) - a_continent.SectionHeight);
                if (blockBorder.IsGuildHomeland == false) {
                    long startX;
                    long endX;
                    startX = Math.Max(a_x, this._viewRect.Left / 4 * 4);
                    currentY = a_y;
                    endX = Math.Min(a_x + a_continent.SectionWidth, this._viewRect.Right);
                    for (currentX = startX; currentX < endX; currentX += 4) {
                        // North sides use icon 1.
                        this._AddBorderCell(a_mapCellsToAdd, a_continent, currentX, currentY, 1, "WallIcon");
                    }
                }
            }
            // The south side sits at the next section's start y.
            if (this._viewRect.yMin < a_y + a_continent.SectionHeight && a_y + a_continent.SectionHeight < this._viewRect.yMax) {
                // The neighbour one section below is checked.
                MapCell2 blockBorder = a_continent.BorderMap.GetBlock((int)(a_x - a_continent.MapOffset.X), (int)(a_y - a_continent.MapOffset.Y) + a_continent.SectionHeight);
                if (blockBorder.IsGuildHomeland == false) {
                    long startX;
                    long endX;
                    startX = Math.Max(a_x, this._viewRect.Left / 4 * 4);
                    currentY = a_y + a_continent.SectionHeight;
                    endX = Math.Min(a_x + a_continent.SectionWidth, this._viewRect.Right);
                    for (currentX = startX; currentX < endX; currentX += 4) {
                        // South markers sit one unit inside the section, at y minus 1, with icon
                        // 3.
                        this._AddBorderCell(
                            a_mapCellsToAdd,
                            a_continent,
                            currentX,
                            currentY - 1,
                            3,
                            "WallIcon"
                        );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the march line map cells of the marching armies.
    /// </summary>
    private void _UpdateMapCellsWithMarchingArmy(Dictionary<string, MapCell> a_mapCellsToAdd)
    {
        // An army can sit in several continents' marching lists, so IDs already drawn are recorded
        // here to give each army one march line.
        List<string> armyIndexList = new List<string>();
        // Holds the id suffix for each march-line cell.
        string listString;
        // Walks the marching lists of every continent in view.
        for (int i = 0; i < this._continentsInView.Count; ++i) {
            foreach (Army army in this._continentsInView[i].MarchingArmies.Items) {
                // Spy armies never get a march line.
                if (armyIndexList.Contains(army.ArmyID) == false && army.IsSpy == false) {
                    // With full march lines on, an army is drawn when it is the player's, is
                    // tracked, or has either end in view or a line crossing the view.
                    if (ConfigData.Current.ShowFullMarchLine == true) {
                        if (army.IsOwnedBy(PlayerState.Current) ||
                            army == this._trackingArmy ||
                            this._viewRect.Contains(army.Source.MapLocation) ||
                            this._viewRect.Contains(army.Target.MapLocation) ||
                            this._viewRect.IntersectsLine(army.Source.MapLocation.x, army.Source.MapLocation.y, army.Target.MapLocation.x, army.Target.MapLocation.y)) {
                            // March-line cells are type 13 at the source with variant 1, on the
                            // continent currently being iterated.
                            MapCell mapCell = MapCell.Create(
                                13,
                                (int)army.Source.X,
                                (int)army.Source.Y,
                                1,
                                this._continentsInView[i].ID
                            );
                            // The suffix includes LastUpdate ticks, so a newer update to the same
                            // army yields a different key.
                            listString = string.Format("/ListArmies{0}/{1}", army.ArmyID, army.LastUpdate.Ticks);
                            mapCell.MapCellID += listString;
                            mapCell.Army = army;
                            a_mapCellsToAdd.Add(mapCell.MapCellID, mapCell);
                            armyIndexList.Add(army.ArmyID);
                        }
                    } else {
                        // Without full lines, the player's and the tracked army are still always
                        // drawn with variant 1 at the source.
                        if (army.IsOwnedBy(PlayerState.Current) || army == this._trackingArmy) {
                            MapCell mapCell = MapCell.Create(
                                13,
                                (int)army.Source.X,
                                (int)army.Source.Y,
                                1,
                                this._continentsInView[i].ID
                            );
                            listString = string.Format("/ListArmies{0}/{1}", army.ArmyID, army.LastUpdate.Ticks);
                            mapCell.MapCellID += listString;
                            mapCell.Army = army;
                            a_mapCellsToAdd.Add(mapCell.MapCellID, mapCell);
                            armyIndexList.Add(army.ArmyID);
                        } else if (this._viewRect.Contains(army.Source.MapLocation)) {
                            // Both ends in view give variant 1 at the source.
                            if (this._viewRect.Contains(army.Target.MapLocation)) {
                                MapCell mapCell = MapCell.Create(
                                    13,
                                    (int)army.Source.X,
                                    (int)army.Source.Y,
                                    1,
                                    this._continentsInView[i].ID
                                );
                                listString = string.Format("/ListArmies{0}/{1}", army.ArmyID, army.LastUpdate.Ticks);
                                mapCell.MapCellID += listString;
                                mapCell.Army = army;
                                a_mapCellsToAdd.Add(mapCell.MapCellID, mapCell);
                                armyIndexList.Add(army.ArmyID);
                            } else {
                                // Only the source in view gives variant 2 at the source.
                                MapCell mapCell = MapCell.Create(
                                    13,
                                    (int)army.Source.X,
                                    (int)army.Source.Y,
                                    2,
                                    this._continentsInView[i].ID
                                );
                                listString = string.Format("/ListArmies{0}/{1}", army.ArmyID, army.LastUpdate.Ticks);
                                mapCell.MapCellID += listString;
                                mapCell.Army = army;
                                a_mapCellsToAdd.Add(mapCell.MapCellID, mapCell);
                                armyIndexList.Add(army.ArmyID);
                            }
                        } else if (this._viewRect.Contains(army.Target.MapLocation)) {
                            // Only the target in view gives variant 3, placed at the target
                            // instead of the source.
                            MapCell mapCell = MapCell.Create(
                                13,
                                (int)army.Target.X,
                                (int)army.Target.Y,
                                3,
                                this._continentsInView[i].ID
                            );
                            listString = string.Format("/ListArmies{0}/{1}", army.ArmyID, army.LastUpdate.Ticks);
                            mapCell.MapCellID += listString;
                            mapCell.Army = army;
                            a_mapCellsToAdd.Add(mapCell.MapCellID, mapCell);
                            armyIndexList.Add(army.ArmyID);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Updates the continents in view and releases the blocks of the hidden ones.
    /// </summary>
    private void _UpdateMapContinents()
    {
        // The list is rebuilt from scratch on every call.
        this._continentsInView.Clear();
        // Walks every continent of the bundle.
        for (int i = 0; i < BundleOffer.Current.Continents.Length; ++i) {
            // A continent is in view when its bounding box overlaps ViewRect.
            if (BundleOffer.Current.Continents[i].BoundingBox.IsOverlapped(this.ViewRect) == true) {
                BundleOffer.Current.Continents[i].ShowContinentInfo();
                this._continentsInView.Add(BundleOffer.Current.Continents[i]);
            } else {
                // The main city's continent is always kept in view, even when it is off-screen.
                if (BundleOffer.Current.Continents[i].ID == PlayerState.Current.MainCity.Continent.ID) {
                    BundleOffer.Current.Continents[i].ShowContinentInfo();
                    this._continentsInView.Add(BundleOffer.Current.Continents[i]);
                } else {
                    // Every other continent is hidden and its loaders released.
                    BundleOffer.Current.Continents[i].HideContinentInfo();

                    // Loader keys are collected first because the table cannot change while its
                    // Values are enumerated.
                    lock (this._activeBlocks) {
                        // Force clean up blocks one at a time.
                        List<string> removeList = new List<string>();
                        foreach (BlockLoader block in this._activeBlocks.Values) {
                            // Loaders are matched by their block's parent continent ID.
                            if (block.Block.Parent.ID == BundleOffer.Current.Continents[i].ID) {
                                removeList.Add(block.Block.Key);
                                // Handlers are detached before Dispose so no more collection
                                // events come from this loader.
                                block.RemoveMapCellsHandler(new System.EventHandler<CollectionChangedEventArgs>(this._MapCellItemChanged));
                                block.RemoveArmiesHandler(new System.EventHandler<CollectionChangedEventArgs>(this._ArmyItemChanged));
                                block.Dispose();
                            }
                        }
                        // Keys are removed after enumeration finishes.
                        for (int j = 0; j < removeList.Count; ++j) {
                            this._activeBlocks.Remove(removeList[j]);
                        }
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Updates the armies in view.
    /// </summary>
    private void _UpdateDeployingArmies(IDictionary<string, Army> a_armiesToAdd)
    {
        // While disabled, no marching army is added or removed.
        if (this._isEnabled == true) {
            // Iterate through the loaded continents.
            for (int i = 0; i < this._continentsInView.Count; ++i) {
                // Get the current marching armies.
                foreach (Army army in this._continentsInView[i].MarchingArmies.Items) {
                    // Works either on a scratch dictionary from _UpdateMapArmies or directly on
                    // the live dictionary from OnUpdate.
                    if (this._viewRect.Contains(army.CurrentDisplayLocation) == true) {
                        // The ContainsKey guard keeps an army listed on several continents, or
                        // already taken from a block, from being added twice.
                        if (a_armiesToAdd.ContainsKey(army.ArmyID) == false) { 
                            a_armiesToAdd.Add(army.ArmyID, army);
                            // A newly seen instance takes over the selection flag if it replaces
                            // the selected cell's army.
                            this._UpdateSelectedArmy(army);
                        }
                    } else if (a_armiesToAdd.ContainsKey(army.ArmyID) == true) {
                        // An army whose display location left the view is removed if present under
                        // its ID.
                        a_armiesToAdd.Remove(army.ArmyID);
                    }
                } // next(army)
            } // next(i)
        } // if(_isEnabled == true)
    } // _UpdateDeployingArmies(IDictionary<string, Army>)
    
    /// <summary>
    /// Updates the map cells in view.
    /// </summary>
    private void _UpdateMapCells()
    {
        // Blocks are 32 units square; negative coordinates are clamped to 0 before dividing.
        int minX = (int)(Math.Max(0, this._viewRect.X) / 32);
        int minY = (int)(Math.Max(0, this._viewRect.Y) / 32);
        // For a view at X 100 with Width 200 this gives block columns 3 to 9 inclusive.
        int maxX = (int)(Math.Max(0, (this._viewRect.X + this._viewRect.Width)) / 32);
        int maxY = (int)(Math.Max(0, (this._viewRect.Y + this._viewRect.Height)) / 32);
        
        // The lock covers the whole pass, block loading included, so event handlers wait until the
        // new set is assigned.
        lock (this._mapCellsInView)
        {
            // Collects the new set so the view changes in one Assign call.
            Dictionary<string, MapCell> mapCellsToAdd = new Dictionary<string, MapCell>();

            // Loops are inclusive, so an edge lying exactly on a block boundary also loads the
            // next block.
            for (int x = minX; x <= maxX; ++x)
            {
                // Walks each block row in the range.
                for (int y = minY; y <= maxY; ++y)
                {
                    // Get map block.
                    MapBlock worldBlock = this._GetWorldBlockAt(
                        x * 32,
                        y * 32
                    );
                    
                    // Get the collection of map cells from it.
                    if (worldBlock != null)
                    {
                        // Iterate.
                        foreach (MapCell mapCell in worldBlock.MapCells.Items)
                        {
                            // Only cells overlapping the view rectangle are taken from each block.
                            if (this._viewRect.IsOverlapped(mapCell.MapBoundingBox) == true)
                            {
                                // Type 1 cells are left out on continents with IsCityHidden set.
                                if (mapCell.Type == 1 && mapCell.Continent.IsCityHidden == true) {
                                    continue;
                                }
                                
                                // Dictionary.Add throws when two blocks return cells with the same
                                // Key.
                                mapCellsToAdd.Add(mapCell.Key, mapCell);
                                // Each taken cell is checked and, when it is the main city's cell,
                                // copied into the main city.
                                MapViewManager.UpdateMainCityInfo(mapCell);
                            }
                        }
                    }
                }
            }
            
            // Update map cells.
            this._UpdateMapCellsWithGuildPlots(mapCellsToAdd);
            // The synthetic passes all write into the same dictionary, so their keys must not
            // collide with each other or with block cells.
            this._UpdateContinentBorder(mapCellsToAdd);
            // Faction wall borders come next.
            this._UpdateWallBlock(mapCellsToAdd);
            // Region section lines follow.
            this._UpdateOutsideBlockBorder(mapCellsToAdd);
            // Guild area borders follow.
            this._UpdateGuildBorderBlock(mapCellsToAdd);
            // Guild homeland outlines on continents under guild war follow.
            this._UpdateGuildUnderWarBlock(mapCellsToAdd);
            // March lines come last and read the marching lists of the continents in view.
            this._UpdateMapCellsWithMarchingArmy(mapCellsToAdd);
            
            // Add the range.
            this._mapCellsInView.Assign(mapCellsToAdd);
        }
    }

    /// <summary>
    /// Determines whether the map cell is the cell of the main city.
    /// </summary>
    /// <param name="a_mapCell">The map cell.</param>
    public static bool IsMainCityCell(MapCell a_mapCell)
    {
        // False when there is no player state, no main city or no cell.
        bool isArmyOfCity = false;
        
        if (PlayerState.Current != null && PlayerState.Current.MainCity != null && a_mapCell != null) {
            // Position and continent must both match; the same X and Y on another continent does
            // not count.
            if (a_mapCell.X == PlayerState.Current.MainCity.X && a_mapCell.Y == PlayerState.Current.MainCity.Y) {
                if (a_mapCell.Continent.ID == PlayerState.Current.MainCity.Continent.ID) {
                    isArmyOfCity = true;
                }
            }
        }
        // True only for the main city's cell.
        return isArmyOfCity;
    }

    /// <summary>
    /// Copies the spy and attack lock information of the main city cell to the main city.
    /// </summary>
    /// <param name="a_mapCell">The map cell.</param>
    public static void UpdateMainCityInfo(MapCell a_mapCell)
    {
        // Only the main city's cell is copied; any other cell is ignored.
        if (MapViewManager.IsMainCityCell(a_mapCell) == true) {
            // The cell's spy time and attack lock with loot replace the main city's values on each
            // call.
            PlayerState.Current.MainCity.LastSpy = a_mapCell.LastSpy;
            PlayerState.Current.MainCity.SetAttackLock(a_mapCell.AttackLock, a_mapCell.Loot);
        }
    }

    /// <summary>
    /// Replaces the army of the selected map cell with its newer instance.
    /// </summary>
    private void _UpdateSelectedArmy(Army a_army)
    {
        // Acts only when the selected cell has an army that is a different object from the one
        // given.
        if (this._selectedMapCell != null && this._selectedMapCell.Army != null && this._selectedMapCell.Army != a_army) {
            // When the IDs match, the newer instance inherits the selection flag and replaces the
            // old one in the cell, so selection follows reloaded armies.
            if (this._selectedMapCell.Army.ArmyID == a_army.ArmyID) {
                a_army.IsSelected = this._selectedMapCell.Army.IsSelected;
                this._selectedMapCell.Army = a_army;
            }
        }
    }
    
    /// <summary>
    /// Updates all armies in view
    /// </summary>
    private void _UpdateMapArmies()
    {
        // While disabled the army collection keeps whatever it held, which the IsEnabled setter
        // cleared.
        if (this._isEnabled == true) {
            // Uses the same 32-unit block grid and inclusive ranges as _UpdateMapCells.
            int minX = (int)(Math.Max(0, this._viewRect.X) / 32);
            int minY = (int)(Math.Max(0, this._viewRect.Y) / 32);
            int maxX = (int)(Math.Max(0, (this._viewRect.X + this._viewRect.Width)) / 32);
            int maxY = (int)(Math.Max(0, (this._viewRect.Y + this._viewRect.Height)) / 32);
            
            // Lock to prevent parallel updates.
            lock (this._armiesInView)
            {
                // Make a collection of the items to be set.
                Dictionary<string, Army> armiesToAdd = new Dictionary<string, Army>();
                
                // For each map point,,,
                for(int x = minX; x <= maxX; ++x)
                {
                    // Walks each block row in the range.
                    for(int y = minY; y <= maxY; ++y)
                    {
                        // Get map block.
                        MapBlock worldBlock = this._GetWorldBlockAt(
                            x * 32, 
                            y * 32
                        );
                        
                        // Get the collection of armies from it.
                        if (worldBlock != null)
                        {
                            // Iterate.
                            foreach(Army army in worldBlock.Armies.Items)
                            {
                                // Armies are taken by display location, not by their cell
                                // position.
                                if(this._viewRect.Contains(army.CurrentDisplayLocation)) {
                                    // Dictionary.Add throws when the same army ID appears in two
                                    // blocks in range.
                                    armiesToAdd.Add(army.ArmyID, army);
                                    // Keeps the selected cell pointing at the newest instance of
                                    // its army.
                                    this._UpdateSelectedArmy(army);
                                }
                            }
                        }
                    }
                }
                
                // Update deploying armies.
                this._UpdateDeployingArmies(armiesToAdd);
                
                // Update the collection.
                this._armiesInView.Assign(armiesToAdd);
            }
        }
    }
    
    /// <summary>
    /// Gets the map block at the given coordinate, loading it if needed.
    /// </summary>
    private MapBlock _GetWorldBlockAt(int a_x, int a_y)
    {
        // Returns null when no continent lies at the point.
        BlockLoader block = null;
        Continent continent = BundleOffer.Current.GetContinentAt(a_x, a_y);
        if (continent != null) {
	        // Block indexes come from the position within its loading section; for example a
	        // loading section width of 512 and x 1600 give 64, so column 2.
	        int blockX = (a_x % BundleOffer.Current.LoadingSectionWidth) / 32;
	        int blockY = (a_y % BundleOffer.Current.LoadingSectionHeight) / 32;
            string key = MapBlock.GetBlockKey(continent, blockX, blockY);
            // Lookup and creation happen under one lock, so two callers cannot create loaders for
            // the same key.
            lock (this._activeBlocks) {
                if (this._activeBlocks.TryGetValue(key, out block) == false) {
                    // Get the block.
                    block = BlockLoader.Create(
                        continent,
                        blockX,
                        blockY
                    );
                    // Handlers are attached once, when the loader is created; cached loaders keep
                    // their earlier subscriptions.
                    block.AddMapCellsHandler(new System.EventHandler<CollectionChangedEventArgs>(this._MapCellItemChanged));
                    block.AddArmiesHandler(new System.EventHandler<CollectionChangedEventArgs>(this._ArmyItemChanged));
                    // Loaders are never evicted one by one while their continent is in view. They
                    // go only in _UpdateMapContinents and _ClearActiveBlocks.
                    this._activeBlocks.Add(key, block);
                }
            }
            // Load(false) is called on every lookup, including for cached loaders.
            block.Load(false);
        }

        // Return the found block;
        return block != null ? block.Block : null;
    }
    
    /// <summary>
    /// Gets the loaded map block at the given coordinate.
    /// </summary>
    private MapBlock _GetWorldBlockAt(Continent a_continent, int a_x, int a_y)
    {
        // Never creates a loader; an unloaded block yields null.
        MapBlock block = null;
        // Negative coordinates yield null.
        if (a_x >= 0 && a_y >= 0) {
            // Callers pass a cell's own X and Y, which are divided by 32 directly with no
            // loading-section step.
            string key = MapBlock.GetBlockKey(a_continent, a_x / 32, a_y / 32);
            lock (this._activeBlocks) {
                BlockLoader loader = null;
                // Only the loader's block is returned; the loader itself stays private to the
                // table.
                if (this._activeBlocks.TryGetValue(key, out loader) == true) {
                    block = loader.Block;
                }
            }
        }
        // Null when the block was never loaded or was released with its continent.
        return block;
    }
    
    /// <summary>
    /// Handles changes in the armies collection to the map blocks.
    /// </summary>
    private void _ArmyItemChanged(object a_sender, CollectionChangedEventArgs a_eventArgs)
    {
        // Army events are ignored while the manager is disabled.
        if (this._isEnabled == true) {
            // Only Add and Remove are handled; any other action is ignored.
            switch(a_eventArgs.Action) {
            case NotifyCollectionChangedAction.Add:
                // The items are cast with as, so a different list type arrives as null.
                this._AddArmy(a_eventArgs.NewItems as List<Army>);
                break;
            case NotifyCollectionChangedAction.Remove:
                // Removed items go to _RemoveArmy with the same cast.
                this._RemoveArmy(a_eventArgs.OldItems as List<Army>);
                break;
            }
        }
    }
    
    /// <summary>
    /// Handles adding army items to this map manager.
    /// </summary>
    /// <param name="a_armies">The items being added.</param>
    private void _AddArmy(List<Army> a_armies)
    {
        // Uses the same lock as the other writers of the army collection.
        lock (this._armiesInView)
        {
            // Create the dictionary.
            Dictionary<string, Army> mapArmiesToAdd 
                = new Dictionary<string, Army>();
            
            // Go through each army...
            foreach (Army army in a_armies)
            {
                // If it's in range...
                if(this._viewRect.Contains(army.CurrentDisplayLocation))
                {
                    // Add to dictionary.
                    mapArmiesToAdd.Add(army.ArmyID, army);
                    // Only armies inside the view are added, and each can take over the selection
                    // flag.
                    this._UpdateSelectedArmy(army);
                }
            }
            
            // Update with range.
            this._armiesInView.AddRange(mapArmiesToAdd);
        }
    }
    
    /// <summary>
    /// Handles removing army items from this map manager.
    /// </summary>
    /// <param name="a_armies">The items being removed.</param>
    private void _RemoveArmy(List<Army> a_armies)
    {
        // Uses the same lock as the other writers.
        lock (this._armiesInView)
        {
            List<string> mapArmiesToRemove 
                = new List<string>();
            
            foreach (Army army in a_armies)
            {
                // Removal is by ID for every item, whether or not it was in view.
                mapArmiesToRemove.Add(army.ArmyID);
            }
            
            this._armiesInView.RemoveRange(mapArmiesToRemove);
        }
    }
    
    /// <summary>
    /// Handles changes in the map cells collection to the map blocks.
    /// </summary>
    private void _MapCellItemChanged(object a_sender, CollectionChangedEventArgs a_eventArgs)
    {
        // Map-cell events are handled even while the manager is disabled.
        switch(a_eventArgs.Action) {
        case NotifyCollectionChangedAction.Add:
            // Added cells join the view when they overlap it.
            this._AddMapCell(a_eventArgs.NewItems as List<MapCell>);
            
            // New main city cells then get a deferred action.
            this._UpdateMapCellWithNewItem(a_eventArgs.NewItems as List<MapCell>);
            break;
        case NotifyCollectionChangedAction.Replace:
            // Replacements do not change _mapCellsInView here; they only queue selection refreshes
            // for their locations and the main city check.
            this._ShowChangedMapCell(a_eventArgs.NewItems as List<MapCell>);

            // Replaced cells get the same main city check as added ones.
            this._UpdateMapCellWithNewItem(a_eventArgs.NewItems as List<MapCell>);
            break;
        case NotifyCollectionChangedAction.Remove:
            // Removed cells leave the view by Key and may queue a selection refresh.
            this._RemoveMapCell(a_eventArgs.OldItems as List<MapCell>);
            break;
        }
    }
    
    /// <summary>
    /// Schedules the main city update for the main city cells among the items.
    /// </summary>
    /// <param name="a_mapCells">The items being added.</param>
    private void _UpdateMapCellWithNewItem(List<MapCell> a_mapCells)
    {
        // A null list, for example from a failed cast, is ignored.
        if (a_mapCells != null) {
        	
            // Each cell is checked on its own.
            for (int i = 0; i < a_mapCells.Count; ++i) {

                // Only main city cells queue an action; the others are skipped.
                if (MapViewManager.IsMainCityCell(a_mapCells[i]) == true) {
                    MainCityLogAction action = new MainCityLogAction();
                    action.Cell = a_mapCells[i];
                    // The action is queued through UpdateManager.BeginInvoke rather than run
                    // inside the event handler.
                    Mineria.Utils.UpdateManager.BeginInvoke(
                        new System.Action(action.Execute)
                    );
                }
            }
        }
    }
    
    /// <summary>
    /// Handles adding map cell items to this map manager.
    /// </summary>
    /// <param name="a_mapCells">The items being added.</param>
    private void _AddMapCell(List<MapCell> a_mapCells)
    {
        // Uses the same lock as _UpdateMapCells, so a rebuild and an event cannot interleave.
        lock (this._mapCellsInView)
        {
            // Create the dictionary.
            Dictionary<string, MapCell> mapCellsToAdd 
                = new Dictionary<string, MapCell>();
            
            // Go through each map cell...
            foreach (MapCell mapCell in a_mapCells)
            {
                // If it's in range...
                if(this._viewRect.IsOverlapped(mapCell.MapBoundingBox))
                {
                    // Applies the same hidden-city rule as _UpdateMapCells.
                    if (mapCell.Type == 1 && mapCell.Continent.IsCityHidden == true) {
                        continue;
                    }
                    // Add to dictionary.
                    mapCellsToAdd.Add(mapCell.Key, mapCell);
                }
            }
            
            // Update with range.
            this._mapCellsInView.AddRange(mapCellsToAdd);
        }
        // Runs outside the lock for every item, whether or not it was added to the view.
        this._ShowChangedMapCell(a_mapCells);
    }
    
    /// <summary>
    /// Handles removing map cell items from this map manager.
    /// </summary>
    /// <param name="a_mapCells">The items being removed.</param>
    private void _RemoveMapCell(List<MapCell> a_mapCells)
    {
        // Uses the same lock as the other writers.
        lock (this._mapCellsInView)
        {
            List<string> mapCellsToRemove 
                = new List<string>();
            
            foreach (MapCell mapCell in a_mapCells)
            {
                // Cells are removed by Key, matching how they were added.
                mapCellsToRemove.Add(mapCell.Key);
            }
            
            this._mapCellsInView.RemoveRange(mapCellsToRemove);
        }
        // Runs outside the lock for every removed item.
        this._ShowChangedMapCell(a_mapCells);
    }
    
    /// <summary>
    /// Handles show changed map cells items from this map manager.
    /// </summary>
    /// <param name="a_mapCells">The items being show.</param>
    private void _ShowChangedMapCell(List<MapCell> a_mapCells)
    {
        // Each cell's map location is checked against the selected cell, and a refresh is queued
        // on a match.
        for (int i = 0; i < a_mapCells.Count; ++i) {
            this._RemoveMapCellInView(a_mapCells[i].MapLocation);
        }
    }
    
    /// <summary>
    /// Schedules the selection update when the army is the selected one.
    /// </summary>
    private void _RemoveArmySelection(Army a_army)
    {
        // The update object is built on every call but only queued when it matches the selected
        // army.
        ArmySelectionUpdate selectionUpdate = new ArmySelectionUpdate();
        selectionUpdate.TargetArmy = a_army;
        selectionUpdate.Owner = this;
        if (this._selectedMapCell != null) {
            if (this._selectedMapCell.Army != null) {
                // Matching is by army ID, so a newer instance of the same army still matches.
                if (this._selectedMapCell.Army.ArmyID == selectionUpdate.TargetArmy.ArmyID) {
                    // Queued through UpdateManager.BeginInvoke with no extra argument.
                    Mineria.Utils.UpdateManager.BeginInvoke(
                        new System.Action(selectionUpdate.Execute)
                    );
                }
            }
        }
    }
    
    /// <summary>
    /// Schedules the selection update when the location is the selected one.
    /// </summary>
    private void _RemoveMapCellInView(Vector2 a_mapLocation)
    {
        // Built on every call and queued only when the location matches the selected cell.
        LocationSelectionUpdate selectionUpdate = new LocationSelectionUpdate();
        selectionUpdate.Location = a_mapLocation;
        selectionUpdate.Owner = this;
        if (this._selectedMapCell != null) {
            // The comparison uses Vector2 equality on the selected cell's MapLocation.
            if (this._selectedMapCell.MapLocation == selectionUpdate.Location) {
                // Queued with the extra argument 0.5f, unlike the army version.
                Mineria.Utils.UpdateManager.BeginInvoke(
                    new System.Action(selectionUpdate.Execute),
                    0.5f
                );
            }
        }
    }

    /// <summary>
    /// Delayed update of the main city from a map cell.
    /// </summary>
    private sealed partial class MainCityLogAction
    {
        /// <summary>
        /// The cell passed from _UpdateMapCellWithNewItem to the deferred action.
        /// </summary>
        internal MapCell Cell;
    }

    /// <summary>
    /// Delayed selection update for an army.
    /// </summary>
    private sealed partial class ArmySelectionUpdate
    {
        /// <summary>
        /// The army and the manager captured by _RemoveArmySelection for the deferred selection
        /// update.
        /// </summary>
        internal Army TargetArmy;
        internal MapViewManager Owner;
    }

    /// <summary>
    /// Delayed selection update for a map location.
    /// </summary>
    private sealed partial class LocationSelectionUpdate
    {
        /// <summary>
        /// The location and the manager captured by _RemoveMapCellInView for the deferred update.
        /// </summary>
        internal Vector2 Location;
        internal MapViewManager Owner;
    }
}
