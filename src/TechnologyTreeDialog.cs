/*
 * Builds a scrollable technology tree from a jagged int layout and shows details and actions for
 * one selected technology. Open passes the layout and research building to CreateDialog;
 * _InitializeDialog takes that same pair, creates a TechNode per cell, places rows and columns,
 * lights connectors, picks an initial selection and listens on the building's parent for changes.
 * The selection is the shared state: SetSelectedNode moves the marker, keeps PropertyChanged
 * subscribed on the selected technology only and calls RefreshDetails, whose panel the upgrade,
 * buy, cancel, speed-up and guild-help handlers act on. _DestroyDialog clears the selection before
 * releasing nodes and panels.
 */
using ServiceHub;
using ServiceHub.Model;
using System;
using System.ComponentModel;
using UnityEngine;
using Mineria.GUI;
using Mineria.Data;

public sealed partial class TechnologyTreeDialog : UIDialog, IHostedDialog, IHostedDialogBackAction, IDisposable
{
	// Private
	private Building building;
	/// <summary>
	/// Each value of 0 or more is used as an index into PlayerState.Current.Technologies and makes
	/// a technology cell. -5 leaves the cell empty. Any other negative value is passed as the
	/// second TechNode argument, where technology cells pass 0.
	/// </summary>
	private int[][] layout;
	/// <summary>
	/// Parallel to layout: a row is null where the layout row is null, and a cell is null where the
	/// layout holds -5.
	/// </summary>
	private TechNode[][] nodes;
	private CostListView costList;
	private TechStatsPanel statsPanel;
	private TechBonusPanel bonusPanel;
	private TroopInfoPanel troopPanel;
	private UISprite selectionMarker;
	private UIWidget details;
	private UIWidget mainPanel;
	private UIWidget researchingPanel;
	/// <summary>
	/// While set, its technology's PropertyChanged is the only one this dialog is subscribed to.
	/// </summary>
	private TechNode selectedNode;

	/// <summary>
	/// Does no setup; fields stay null until _InitializeDialog runs.
	/// </summary>
	public TechnologyTreeDialog()
	{

	}

	public TechNode GetSelectedNode() { return selectedNode; }

	/// <summary>
	/// Does nothing when the node is already selected. Otherwise it moves the PropertyChanged
	/// subscription from the old technology to the new one, places the marker and rebuilds the
	/// details. Passing null leaves the marker where it was and hides the details.
	/// </summary>
	public void SetSelectedNode( TechNode node )
	{
		if( selectedNode != node )
		{
			// Must run before selectedNode is overwritten; afterwards the old technology can no
			// longer be reached, and its handler would keep firing.
			if( selectedNode != null && selectedNode.GetTechnology() != null ) { selectedNode.GetTechnology().PropertyChanged -= new PropertyChangedEventHandler( OnNodePropertyChanged ); }

			// Captured before the overwrite, because it decides whether the marker tweens or
			// jumps.
			bool hadSelection = ( selectedNode != null );
			selectedNode = node;

			if( selectedNode != null && selectedNode.GetTechnology() != null ) { selectedNode.GetTechnology().PropertyChanged += new PropertyChangedEventHandler( OnNodePropertyChanged ); }
			if( selectedNode != null )
			{
				// On a change of selection the marker glides for 0.15 seconds. On the first
				// selection it snaps at once, so it never slides in from its starting position.
				if( hadSelection ) { TweenPosition.Begin( selectionMarker.gameObject, 0.15f, selectedNode.UIObject.transform.localPosition ); }
				else { selectionMarker.gameObject.transform.localPosition = selectedNode.UIObject.transform.localPosition; }
			}

			// Runs for null too, which is how the details panel gets hidden.
			RefreshDetails();
		}
	}

	public int GetSelectedTechnologyId()
	{
		// Stays -1 when nothing is selected or the selected node has no GetTechnology().
		int id = -1;

		if( selectedNode != null && selectedNode.GetTechnology() != null ) { id = selectedNode.GetTechnology().TypeId; }

		return id;
	}

	/// <summary>
	/// Checks every cell without stopping at a match, so if several nodes share the TypeId, the
	/// last one in row-major order ends up selected and scrolled to. Does nothing while nodes is
	/// null.
	/// </summary>
	public void ScrollToTechnology( int technologyId )
	{
		if( nodes != null )
		{
			for( int row = 0; row < nodes.Length; row++ )
			{
				if( nodes[ row ] != null )
				{
					for( int column = 0; column < nodes[ row ].Length; column++ )
					{
						if( nodes[ row ][ column ] != null && nodes[ row ][ column ].GetTechnology() != null && nodes[ row ][ column ].GetTechnology().TypeId == technologyId )
						{
							SetSelectedNode( nodes[ row ][ column ] );
							UIScrollView scrollView = DialogObject.GetChild<UIScrollView>( MessageFactory.LookupString( 1648894796 ), MessageFactory.LookupString( 1648886767 ) );
							Vector3[] corners = scrollView.panel.worldCorners;
							// NGUI lists worldCorners from bottom-left, so corners 0 and 2 are
							// opposite corners and their midpoint is the panel centre.
							Vector3 center = ( corners[ 2 ] + corners[ 0 ] ) * 0.5f;
							Vector3 nodePosition = scrollView.panel.transform.InverseTransformPoint( GetSelectedNode().UIObject.transform.position );
							Vector3 centerPosition = scrollView.panel.transform.InverseTransformPoint( center );
							// Both points are in the panel's local space, so the difference is how
							// far the node sits from the visible centre.
							Vector3 offset = ( nodePosition - centerPosition );
							offset.x = 0;
							offset.z = 0;
							// Only vertical scrolling is applied. The sign flips because
							// MoveRelative shifts the content: a node 300 units above the centre
							// gives y = -300, which moves the content down 300 so the node lands
							// at the centre.
							offset.y *= -1f;

							scrollView.MoveRelative( offset );
							// Sends the node's object a looked-up message name.
							GetSelectedNode().UIObject.SendMessage( MessageFactory.LookupString( 1648910617 ) );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Accepts every back request and does nothing else.
	/// </summary>
	public bool OnBack( IHostingDialog host )
	{
		return true;
	}

	/// <summary>
	/// When another dialog replaces this one, it is only hidden, so its nodes survive for GoBack.
	/// When nothing follows, it is disposed.
	/// </summary>
	public void OnRemoved( IHostingDialog host, IHostedDialog next )
	{
		if( next != null ) { DialogObject.SetActive( false ); }
		else { Dispose(); }
	}

	public UIDialog Dialog { get { return this; } }
	public IHostedDialogBackAction BackAction { get { return this; } }

	/// <summary>
	/// Shows the dialog again and restores the same title that _InitializeDialog set; previous is
	/// ignored.
	/// </summary>
	public IHostedDialog GoBack( IHostingDialog host, IHostedDialog previous )
	{
		DialogObject.SetActive( true );
		_host.Title = Localization.Get( MessageFactory.LookupString( 1648968032 ) );
		return this;
	}

	public Type DialogType { get { return GetType(); } }
	/// <summary>
	/// Must run before any selection, scroll or refresh method, because those read the fields
	/// assigned here.
	/// </summary>
	protected void _InitializeDialog( int[][] treeLayout, Building researchBuilding )
	{
		_host.Title = Localization.Get( MessageFactory.LookupString( 1648968032 ) );
		building = researchBuilding;
		layout = treeLayout;
		// Only the outer array is made here. Each row is allocated in the loop, and rows whose
		// layout is null stay null.
		nodes = new TechNode[ layout.Length ][ ];

		selectionMarker = DialogObject.GetChild<UISprite>( MessageFactory.LookupString( 1648894796 ), MessageFactory.LookupString( 1648945608 ), MessageFactory.LookupString( 1648893691 ) );
		details = DialogObject.GetChild<UIWidget>( MessageFactory.LookupString( 1648894722 ), MessageFactory.LookupString( 1648886767 ), MessageFactory.LookupString( 1648938401 ) );
		// Puts the details panel at half the host view height.
		details.transform.localPosition = new Vector3( 0, ( _host.ViewRect.height / 2 ), 0 );
		mainPanel = details.GetChild<UIWidget>( MessageFactory.LookupString( 1648947449 ) );
		researchingPanel = details.GetChild<UIWidget>( MessageFactory.LookupString( 1648886668 ) );
		costList = new CostListView( details.GetChild<UIWidget>( MessageFactory.LookupString( 1648967761 ) ) );
		statsPanel = new TechStatsPanel( details.GetChild<UIWidget>( MessageFactory.LookupString( 1648935475 ) ) );
		bonusPanel = new TechBonusPanel( details.GetChild<UIWidget>( MessageFactory.LookupString( 1648967747 ) ) );
		troopPanel = new TroopInfoPanel( details.GetChild<UIWidget>( MessageFactory.LookupString( 1648967793 ) ) );

		mainPanel.GetEventListener( MessageFactory.LookupString( 1648892845 ) ).onClick = OnUpgradeClick;
		mainPanel.GetEventListener( MessageFactory.LookupString( 1648890445 ) ).onClick = OnBuyUpgradeClick;
		researchingPanel.GetEventListener( MessageFactory.LookupString( 1648947609 ) ).onClick = OnCancelClick;
		researchingPanel.GetEventListener( MessageFactory.LookupString( 1648967779 ) ).onClick = OnSpeedUpClick;
		researchingPanel.GetEventListener( MessageFactory.LookupString( 1648894734 ) ).onClick = OnGuildHelpClick;

		UIWidget treePanel = DialogObject.GetChild<UIWidget>( MessageFactory.LookupString( 1648894796 ), MessageFactory.LookupString( 1648886767 ), MessageFactory.LookupString( 1648945608 ) );
		// Holds the centre Y of each row. Null rows keep 0 and take up no height.
		int[] rowY = new int[ layout.Length ];

		int columnCount = 0;
		int rowOffset = 0;

		// A row is 80 tall, or 260 if it holds any technology cell, and rows stack downward. For
		// rows [tech, connectors, tech]: row 0 centre -130, offset -260; row 1 centre -300, offset
		// -340; row 2 centre -470, offset -600.
		for( int row = 0; row < layout.Length; row++ )
		{
			if( layout[ row ] != null )
			{
				int rowHeight = 80;
				nodes[ row ] = new TechNode[ layout[ row ].Length ];

				for( int column = 0; column < layout[ row ].Length; column++ )
				{
					if( layout[ row ][ column ] >= 0 )
					{
						// Each technology cell gets its own context object, and that object's
						// methods are bound as the cell's click handlers, so each handler knows
						// its node and this dialog.
						NodeClickContext context = new NodeClickContext();
						context.owner = this;
						context.node = new TechNode( treePanel.gameObject, 0 );

						// The layout value is used directly as the key into
						// PlayerState.Current.Technologies.
						context.node.SetTechnology( PlayerState.Current.Technologies[ layout[ row ][ column ] ] );
						context.node.UIObject.GetEventListener().onClick = context.SelectNode;

						// When the lookup gives no technology, the node is still placed but gets
						// no shield.
						if( context.node.GetTechnology() != null )
						{
							// Troop-level technologies get the ShowTroopLevelInfo handler on their
							// shield child. Only type 31 gets ShowLevelInfo. Other technologies
							// leave the shield as it was.
							if( context.node.GetTechnology().Info.IsTroopLevelTech )
							{
								GameObject shield = context.node.UIObject.GetChild( MessageFactory.LookupString( 1648890905 ) );
								shield.SetActive( true );
								shield.GetEventListener().onClick = context.ShowTroopLevelInfo;
							}
							else if( context.node.GetTechnology().TypeId == 31 )
							{
								GameObject shield = context.node.UIObject.GetChild( MessageFactory.LookupString( 1648890905 ) );
								shield.SetActive( true );
								shield.GetEventListener().onClick = context.ShowLevelInfo;
							}
						}

						// The node is stored whether or not it has a technology.
						nodes[ row ][ column ] = context.node;
						// One technology cell is enough to make the whole row 260 tall.
						rowHeight = 260;
					}
					else if( layout[ row ][ column ] != -5 )
					{
						// The layout value itself is passed to TechNode for these cells;
						// RefreshConnectors later lights only cells whose GetKind() is 0.
						nodes[ row ][ column ] = new TechNode( treePanel.gameObject, layout[ row ][ column ] );
					}
				}

				// The widest row sets the number of columns. Shorter rows simply have no cells in
				// the extra columns.
				columnCount = Math.Max( columnCount, layout[ row ].Length );
				rowY[ row ] = ( rowOffset - ( rowHeight / 2 ) );
				rowOffset -= rowHeight;
			}
		}

		int columnOffset = 0;
		int[] columnX = new int[ columnCount ];

		for( int column = 0; column < columnX.Length; column++ )
		{
			int columnWidth = 80;

			for( int row = 0; row < layout.Length; row++ )
			{
				// A column is 260 wide if any row has a technology cell in it, and 80 otherwise.
				if( layout[ row ] != null && column < layout[ row ].Length && layout[ row ][ column ] >= 0 ) { columnWidth = 260; }
			}

			// This is the column centre. For columns [tech, connector, tech] the centres are 130,
			// 300 and 470, and columnOffset ends at 600.
			columnX[ column ] = ( columnOffset + ( columnWidth / 2 ) );
			columnOffset += columnWidth;
		}

		for( int row = 0; row < nodes.Length; row++ )
		{
			if( nodes[ row ] != null )
			{
				for( int column = 0; column < nodes[ row ].Length; column++ )
				{
					if( nodes[ row ][ column ] != null )
					{
						// Columns and rows share one grid, so every cell in a column lines up,
						// whatever its kind.
						nodes[ row ][ column ].UIObject.transform.localPosition = new Vector3( columnX[ column ], rowY[ row ], 0 );

						switch( nodes[ row ][ column ].GetKind() )
						{
							// Cells whose GetKind() is -1 or -2 sit 24 units below the row centre.
							case -2: case -1:
							{
								nodes[ row ][ column ].UIObject.transform.localPosition += ( Vector3.up * -24f );
							}
							break;
						}
					}
				}
			}
		}

		TechNode initial = null;

		// Scans from the last row up. A researching node overrides anything found so far, so the
		// last one met wins, which is the one in the lowest-index row and the highest column. An
		// unlocked node is taken only while nothing has been chosen yet.
		for( int row = ( nodes.Length - 1 ); row >= 0; row-- )
		{
			if( nodes[ row ] != null )
			{
				for( int column = 0; column < nodes[ row ].Length; column++ )
				{
					if( nodes[ row ][ column ] != null && nodes[ row ][ column ].GetTechnology() != null )
					{
						if( nodes[ row ][ column ].GetTechnology().IsResearching ) { initial = nodes[ row ][ column ]; }
						else if( !nodes[ row ][ column ].GetTechnology().IsNextLevelLocked && ( initial == null ) ) { initial = nodes[ row ][ column ]; }
					}
				}
			}
		}

		// If no node is researching or unlocked, the fallback is the first node with a technology,
		// scanning top to bottom and left to right.
		if( initial == null )
		{
			for( int row = 0; row < nodes.Length && initial == null; row++ )
			{
				if( nodes[ row ] != null )
				{
					for( int column = 0; column < nodes[ row ].Length && initial == null; column++ )
					{
						if( nodes[ row ][ column ] != null && nodes[ row ][ column ].GetTechnology() != null ) { initial = nodes[ row ][ column ]; }
					}
				}
			}
		}

		// May pass null when the tree has no technology nodes; the details then stay hidden.
		SetSelectedNode( initial );

		// Continuing the example, the tree is 600 wide and 640 high, with 40 extra on the height.
		treePanel.width = Math.Abs( columnOffset );
		treePanel.height = ( Math.Abs( rowOffset ) + 40 );
		// Centres the tree horizontally (x = -300 for a width of 600) and aligns it at half the
		// view height, the same height used for details.
		treePanel.transform.localPosition = new Vector3( ( treePanel.width / -2 ), ( _host.ViewRect.height / 2 ), 0 );

		// The handler is registered with AddListener here and removed with RemoveListener in _DestroyDialog using the
		// same method, so the two must stay paired.
		building.Parent.AddListener( new SlotInfo.CityEventHandler( OnTechnologyChanged ) );
		// Lights the connectors once for the state they start with; after that, only
		// OnTechnologyChanged relights them.
		RefreshConnectors();
	}

	/// <summary>
	/// Only change value 0 relights connectors; other values are ignored, as are state and kind.
	/// </summary>
	private void OnTechnologyChanged( BuildingState state, int kind, int change )
	{
		if( change == 0 ) { RefreshConnectors(); }
	}

	/// <summary>
	/// Each node with GetKind() 0 is refreshed before it propagates, so its neighbours take
	/// HasLevel() from the refreshed node.
	/// </summary>
	private void RefreshConnectors()
	{
		for( int row = 0; row < nodes.Length; row++ )
		{
			if( nodes[ row ] != null )
			{
				for( int column = 0; column < nodes[ row ].Length; column++ )
				{
					// Only nodes whose GetKind() is 0 act as sources.
					if( nodes[ row ][ column ] != null && nodes[ row ][ column ].GetKind() == 0 )
					{
						nodes[ row ][ column ].Refresh();
						PropagateConnectors( row, column );
					}
				}
			}
		}
	}

	/// <summary>
	/// Walks outward from one node in each direction: up while cells have GetKind() -1, down while -2,
	/// left while -3 and right while -4, giving each of those cells HasLevel() of the source node. A
	/// null or non-matching cell ends that direction. Every row the walk crosses must be non-null
	/// and wide enough to hold column.
	/// </summary>
	private void PropagateConnectors( int row, int column )
	{
		int index = ( row - 1 );

		for( ; index >= 0; index-- )
		{
			if( nodes[ index ][ column ] != null && nodes[ index ][ column ].GetKind() == -1 ) { nodes[ index ][ column ].SetLit( nodes[ row ][ column ].HasLevel() ); }
			else { break; }
		}

		index = ( row + 1 );

		for( ; index < nodes.Length; index++ )
		{
			if( nodes[ index ][ column ] != null && nodes[ index ][ column ].GetKind() == -2 ) { nodes[ index ][ column ].SetLit( nodes[ row ][ column ].HasLevel() ); }
			else { break; }
		}

		index = ( column - 1 );

		for( ; index >= 0; index-- )
		{
			if( nodes[ row ][ index ] != null && nodes[ row ][ index ].GetKind() == -3 ) { nodes[ row ][ index ].SetLit( nodes[ row ][ column ].HasLevel() ); }
			else { break; }
		}

		index = ( column + 1 );

		for( ; index < nodes[ row ].Length; index++ )
		{
			if( nodes[ row ][ index ] != null && nodes[ row ][ index ].GetKind() == -4 ) { nodes[ row ][ index ].SetLit( nodes[ row ][ column ].HasLevel() ); }
			else { break; }
		}
	}

	protected override void _DestroyDialog()
	{
		// Runs first so the selected technology's PropertyChanged handler is removed before the
		// nodes are released.
		SetSelectedNode( null );

		PrefabUtils.ReleaseObject<CostListView>( ref costList );
		PrefabUtils.ReleaseObject<TechStatsPanel>( ref statsPanel );
		PrefabUtils.ReleaseObject<TechBonusPanel>( ref bonusPanel );
		PrefabUtils.ReleaseObject<TroopInfoPanel>( ref troopPanel );

		if( nodes != null )
		{
			for( int row = 0; row < nodes.Length; row++ )
			{
				if( nodes[ row ] != null )
				{
					for( int column = 0; column < nodes[ row ].Length; column++ ) { PrefabUtils.ReleaseObject<TechNode>( ref nodes[ row ][ column ] ); }
				}
			}
		}

		// The new delegate matches the one added in _InitializeDialog, because C# delegates
		// compare equal when their method and target are the same.
		building.Parent.RemoveListener( new SlotInfo.CityEventHandler( OnTechnologyChanged ) );
		base._DestroyDialog();
	}

	/// <summary>
	/// Picks one of three layouts. Researching shows the researching panel and stats, with no
	/// costs. Upgradable shows the main panel, costs and stats. At max level, the main panel shows
	/// its final child. Troop-level technologies above level 0 show the troop panel in place of the
	/// bonus panel. Heights are summed with fixed gaps, then raised to at least the view height.
	/// </summary>
	private void RefreshDetails()
	{
		if( selectedNode != null && selectedNode.GetTechnology() != null )
		{
			details.gameObject.SetActive( true );

			if( selectedNode.GetTechnology().IsResearching )
			{
				mainPanel.gameObject.SetActive( false );
				researchingPanel.gameObject.SetActive( true );
				// When guild help is available, its button takes the place of the speed-up button,
				// and the other way round.
				if( selectedNode.GetTechnology().IsGuildHelpAvailable )
				{
					researchingPanel.GetChild( MessageFactory.LookupString( 1648967779 ) ).SetActive( false );
					researchingPanel.GetChild( MessageFactory.LookupString( 1648894734 ) ).SetActive( true );
				}
				else
				{
					researchingPanel.GetChild( MessageFactory.LookupString( 1648967779 ) ).SetActive( true );
					researchingPanel.GetChild( MessageFactory.LookupString( 1648894734 ) ).SetActive( false );
				}

				Technology next = selectedNode.GetTechnology().NextLevelInfo;

				costList.GetContainer().gameObject.SetActive( false );

				statsPanel.GetContainer().gameObject.SetActive( true );
				// The current level's Info is passed only when Level is above 0; otherwise null is
				// passed, so only the next level is shown.
				statsPanel.ShowStats( ( selectedNode.GetTechnology().Level > 0 ? selectedNode.GetTechnology().Info : null ), next );
				// Costs are hidden during research, so the stats panel takes the cost list's spot.
				statsPanel.GetContainer().transform.localPosition = costList.GetContainer().transform.localPosition;

				if( selectedNode.GetTechnology().Info.IsTroopLevelTech && ( selectedNode.GetTechnology().Level > 0 ) )
				{
					bonusPanel.GetContainer().gameObject.SetActive( false );

					troopPanel.GetContainer().gameObject.SetActive( true );
					troopPanel.ShowTroop( selectedNode.GetTechnology().Info.TargetTroopInfo );
					// Sits 40 below the stats panel, measured from the cost list's spot, which the
					// stats panel now fills.
					troopPanel.GetContainer().transform.localPosition = ( costList.GetContainer().transform.localPosition - ( Vector3.up * ( statsPanel.GetContainer().height + 40 ) ) );

					// The 80 covers the gaps between the stacked panels.
					details.height = ( mainPanel.height + statsPanel.GetContainer().height + troopPanel.GetContainer().height + 80 );
				}
				else
				{
					troopPanel.GetContainer().gameObject.SetActive( false );

					bonusPanel.GetContainer().gameObject.SetActive( true );
					bonusPanel.ShowBonus( selectedNode.GetTechnology() );
					bonusPanel.GetContainer().transform.localPosition = ( costList.GetContainer().transform.localPosition - ( Vector3.up * ( statsPanel.GetContainer().height + 40 ) ) );

					details.height = ( mainPanel.height + statsPanel.GetContainer().height + bonusPanel.GetContainer().height + 80 );
				}

				RefreshProgress();
			}
			else
			{
				// From here on, whether next is null decides between the upgradable layout and the
				// max-level layout.
				mainPanel.gameObject.SetActive( true );
				researchingPanel.gameObject.SetActive( false );

				Technology next = selectedNode.GetTechnology().NextLevelInfo;

				if( next != null )
				{
					// The label shows the level that would be reached (Level + 1) and is cut to 26
					// characters.
					mainPanel.GetChild<UILabel>( MessageFactory.LookupString( 1648912409 ) ).text = TimeFormatter.Format( MessageFactory.LookupString( 1648967697 ), selectedNode.GetTechnology().Info.Name, ( selectedNode.GetTechnology().Level + 1 ) ).LimitLengthTo( 26 );
					mainPanel.GetChild( MessageFactory.LookupString( 1648890445 ) ).SetActive( true );
					mainPanel.GetChild( MessageFactory.LookupString( 1648892845 ) ).SetActive( true );
					mainPanel.GetChild( MessageFactory.LookupString( 1648967692 ) ).SetActive( false );
					// The upgrade button's label shows the research time of the next level.
					mainPanel.GetChild<UILabel>( MessageFactory.LookupString( 1648892845 ), MessageFactory.LookupString( 1648890882 ) ).text = TimeFormatter.Format( next.Requirements.costTime );

					costList.GetContainer().gameObject.SetActive( true );
					costList.SetEntry( next );

					statsPanel.GetContainer().gameObject.SetActive( true );
					statsPanel.ShowStats( ( selectedNode.GetTechnology().Level > 0 ? selectedNode.GetTechnology().Info : null ), next );
					// A gap of 20 below the cost list: with a cost list 100 tall, the stats panel
					// starts 120 below it.
					statsPanel.GetContainer().transform.localPosition = ( costList.GetContainer().transform.localPosition - ( Vector3.up * ( costList.GetContainer().height + 20 ) ) );

					if( selectedNode.GetTechnology().Info.IsTroopLevelTech && ( selectedNode.GetTechnology().Level > 0 ) )
					{
						bonusPanel.GetContainer().gameObject.SetActive( false );

						troopPanel.GetContainer().gameObject.SetActive( true );
						troopPanel.ShowTroop( selectedNode.GetTechnology().Info.TargetTroopInfo );
						// The offset is cost + stats + 40, which is 20 below stats. With cost 100
						// and stats 150, this is 290 below the cost list.
						troopPanel.GetContainer().transform.localPosition = ( costList.GetContainer().transform.localPosition - ( Vector3.up * ( costList.GetContainer().height + statsPanel.GetContainer().height + 40 ) ) );

						details.height = ( mainPanel.height + costList.GetContainer().height + statsPanel.GetContainer().height + troopPanel.GetContainer().height + 80 );
					}
					else
					{
						troopPanel.GetContainer().gameObject.SetActive( false );

						bonusPanel.GetContainer().gameObject.SetActive( true );
						bonusPanel.ShowBonus( selectedNode.GetTechnology() );
						bonusPanel.GetContainer().transform.localPosition = ( costList.GetContainer().transform.localPosition - ( Vector3.up * ( costList.GetContainer().height + statsPanel.GetContainer().height + 40 ) ) );

						details.height = ( mainPanel.height + costList.GetContainer().height + statsPanel.GetContainer().height + bonusPanel.GetContainer().height + 80 );
					}

					// Only the upgradable layout needs the buy price and the grey-out states.
					RefreshUpgradeCost();
				}
				else
				{
					// At max level the label shows the current level, not Level + 1.
					mainPanel.GetChild<UILabel>( MessageFactory.LookupString( 1648912409 ) ).text = TimeFormatter.Format( MessageFactory.LookupString( 1648967697 ), selectedNode.GetTechnology().Info.Name, selectedNode.GetTechnology().Level ).LimitLengthTo( 26 );
					mainPanel.GetChild( MessageFactory.LookupString( 1648890445 ) ).SetActive( false );
					mainPanel.GetChild( MessageFactory.LookupString( 1648892845 ) ).SetActive( false );
					mainPanel.GetChild( MessageFactory.LookupString( 1648967692 ) ).SetActive( true );

					costList.GetContainer().gameObject.SetActive( false );
					statsPanel.GetContainer().gameObject.SetActive( false );

					if( selectedNode.GetTechnology().Info.IsTroopLevelTech && ( selectedNode.GetTechnology().Level > 0 ) )
					{
						bonusPanel.GetContainer().gameObject.SetActive( false );

						troopPanel.GetContainer().gameObject.SetActive( false );

						// A troop-level technology at max level shows neither troop nor bonus
						// details, only the main panel.
						details.height = ( mainPanel.height + 20 );
					}
					else
					{
						troopPanel.GetContainer().gameObject.SetActive( false );

						bonusPanel.GetContainer().gameObject.SetActive( true );
						bonusPanel.ShowBonus( selectedNode.GetTechnology() );
						// With costs and stats hidden, the bonus panel moves up into the cost
						// list's spot.
						bonusPanel.GetContainer().transform.localPosition = costList.GetContainer().transform.localPosition;

						details.height = ( mainPanel.height + bonusPanel.GetContainer().height + 60 );
					}
				}
			}

			// Keeps the details at least as tall as the panel found at that path; the cast is
			// needed because the panel height is a float.
			details.height = ( int )Math.Max( DialogObject.GetChild<UIPanel>( MessageFactory.LookupString( 1648894722 ), MessageFactory.LookupString( 1648886767 ) ).height, details.height );
			// Depths are recomputed because the code above switched child panels on and off.
			DepthSorter.UpdateDepths( details.gameObject );
		}
		else
		{
			details.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Does nothing unless the selected technology is researching and below MaxLevel. It is called
	/// from RefreshDetails and on its own when only progress changes.
	/// </summary>
	private void RefreshProgress()
	{
		if( selectedNode != null && selectedNode.GetTechnology() != null && selectedNode.GetTechnology().IsResearching && selectedNode.GetTechnology().Level < selectedNode.GetTechnology().MaxLevel )
		{
			researchingPanel.GetChild<UISlider>( MessageFactory.LookupString( 1648892845 ) ).value = selectedNode.GetTechnology().ResearchProgress;
			researchingPanel.GetChild<UILabel>( MessageFactory.LookupString( 1648892845 ), MessageFactory.LookupString( 1648890882 ) ).text = TimeFormatter.Format( selectedNode.GetTechnology().ResearchTime );
		}
	}

	private void RefreshUpgradeCost()
	{
		if( selectedNode != null && selectedNode.GetTechnology() != null )
		{
			GameObject buyButton = mainPanel.GetChild( MessageFactory.LookupString( 1648890445 ) );
			// The upgrade cost is worked out against building.Parent and formatted with a
			// looked-up format string.
			buyButton.GetChild<UILabel>( MessageFactory.LookupString( 1648890882 ) ).text = selectedNode.GetTechnology().GetUpgradeCost( building.Parent ).ToString( MessageFactory.LookupString( 1648886847 ) );
			// The buy button turns grey when the technology is not upgradable, and the upgrade
			// button when it is not ready; both stay clickable, and their handlers check again.
			buyButton.Grayscale( !selectedNode.GetTechnology().IsUpgradable );
			mainPanel.GetChild( MessageFactory.LookupString( 1648892845 ) ).Grayscale( !selectedNode.GetTechnology().IsReadyForUpgrade );
		}
	}

	//Event Helpers
	private void OnGuildHelpClick( GameObject sender )
	{
		// Checks IsGuildHelpAvailable again at click time, then rebuilds the details at once,
		// without waiting for a property change.
		if( selectedNode != null && selectedNode.GetTechnology() != null && selectedNode.GetTechnology().IsGuildHelpAvailable )
		{
			building.RequestTechnologyGuildHelp( selectedNode.GetTechnology(), ServerClock.GetTime() );
			RefreshDetails();
		}
	}

	/// <summary>
	/// Checks in order: a next level exists, it is not blocked on the player's continent, and the
	/// technology is upgradable. Each failure shows its own brief error. Payment starts only
	/// through OnPayConfirmed after the player confirms.
	/// </summary>
	private void OnBuyUpgradeClick( GameObject sender )
	{
		if( selectedNode != null && selectedNode.GetTechnology() != null )
		{
			Technology next = selectedNode.GetTechnology().NextLevelInfo;

			if( next != null )
			{
				if( !next.IsBlockedIn( PlayerState.Current.Continent ) )
				{
					if( selectedNode.GetTechnology().IsUpgradable )
					{
						// The cost is computed when the button is clicked, and the dialog shows
						// that value.
						long cost = selectedNode.GetTechnology().GetUpgradeCost( building.Parent );
						ConfirmDialog.Show( Localization.Get( MessageFactory.LookupString( 1648947431 ) ), Localization.Get( MessageFactory.LookupString( 1648947328 ) ), MessageFactory.LookupString( 1648947386 ), cost ).OnConfirm( new Action( OnPayConfirmed ) );
					}
					else { MessageBox2.ShowBriefly( ServerErrorCode.ERROR_BUILDING_DEPENDENCY_MISSING ); }
				}
				else { MessageBox2.ShowBriefly( ServerErrorCode.ERROR_FACTION_WAR_TECHNOLOGY ); }
			}
			else { MessageBox2.ShowBriefly( ServerErrorCode.ERROR_TECH_LEVEL_MAX_OUT ); }
		}
	}

	/// <summary>
	/// Requires State 0, a next level, no continent block, and both the resource and prerequisite
	/// checks. It then starts research at once, with no confirmation.
	/// </summary>
	private void OnUpgradeClick( GameObject sender )
	{
		if( selectedNode != null && selectedNode.GetTechnology() != null )
		{
			if( selectedNode.GetTechnology().State == 0 )
			{
				Technology next = selectedNode.GetTechnology().NextLevelInfo;

				if( next != null )
				{
					if( !next.IsBlockedIn( PlayerState.Current.Continent ) )
					{
						// Both the building requirement (unlockType at unlockLevel on
						// building.Parent) and the technology prerequisites must hold; if either
						// fails, the same dependency error is shown.
						if( building.Parent.HasResource( next.Requirements.unlockType, next.Requirements.unlockLevel ) && BuildingState.AreRequirementsMet( PlayerState.Current.Technologies, next.Prerequisites ) ) { building.StartTechnology( PlayerState.Current, selectedNode.GetTechnology().TypeId, ServerClock.GetTime() ); }
						else { MessageBox2.ShowBriefly( ServerErrorCode.ERROR_BUILDING_DEPENDENCY_MISSING ); }
					}
					else { MessageBox2.ShowBriefly( ServerErrorCode.ERROR_FACTION_WAR_TECHNOLOGY ); }
				}
				else { MessageBox2.ShowBriefly( ServerErrorCode.ERROR_TECH_LEVEL_MAX_OUT ); }
			}
			else { MessageBox2.ShowBriefly( ServerErrorCode.ERROR_TECH_NOT_READY ); }
		}
	}

	/// <summary>
	/// Calls FinishTechnologyWithGems on the selected technology with the server time, with no
	/// confirmation and no refresh here.
	/// </summary>
	private void OnFinishClick( GameObject sender )
	{
		if( selectedNode != null && selectedNode.GetTechnology() != null ) { building.FinishTechnologyWithGems( PlayerState.Current, selectedNode.GetTechnology().TypeId, ServerClock.GetTime() ); }
	}

	/// <summary>
	/// Only opens the confirmation; the building is called only from OnCancelConfirmed.
	/// </summary>
	private void OnCancelClick( GameObject sender )
	{
		if( selectedNode != null && selectedNode.GetTechnology() != null )
		{
			ConfirmDialog2.Open( Localization.Get( MessageFactory.LookupString( 1648888773 ) ), Localization.Get( MessageFactory.LookupString( 1648967741 ) ) ).SetCallback( new ConfirmDialog2.ButtonCallback( OnCancelConfirmed ) );
		}
	}

	/// <summary>
	/// Anchors an item picker to the clicked button, giving it the selected technology's
	/// UpgradeReady; the picked item goes to popupContext.OnItemPicked.
	/// </summary>
	private void OnSpeedUpClick( GameObject sender )
	{
		ClickContext click = new ClickContext();
		click.sender = sender;
		click.owner = this;

		if( selectedNode != null && selectedNode.GetTechnology() != null )
		{
			UpgradePopupContext popupContext = new UpgradePopupContext();
			popupContext.context = click;
			// Converts the button's world position to screen space and divides by pixels per unit,
			// so the popup rectangle uses the same units.
			Vector3 screenPoint = UICamera.current.GetComponent<Camera>().WorldToScreenPoint( click.sender.transform.position ) / ScreenInfo.GetPixelsPerUnit();
			// The 256×160 rectangle starts 120 left of and 74 below the button: a point at (500,
			// 300) gives a rectangle at (380, 226).
			popupContext.popup = ItemPickerPopup.Show( ItemPickerPopup.Kind.ItemList, -1, new Rect( screenPoint.x - 120, screenPoint.y - 74, 256, 160 ), selectedNode.GetTechnology().UpgradeReady );
			popupContext.popup.SetPickedHandler( new Callback<Item>( popupContext.OnItemPicked ) );
		}
	}

	//Event Handlers
	private void OnNodePropertyChanged( object sender, PropertyChangedEventArgs args )
	{
		PropertyNameCollection names = new PropertyNameCollection( args );

		// Either of the first two names triggers a full rebuild. The third updates only the
		// progress bar and time, and one event can trigger both.
		if( names.Contains( MessageFactory.LookupString( 1648912454 ), MessageFactory.LookupString( 1648891724 ) ) ) { RefreshDetails(); }
		if( names.Contains( MessageFactory.LookupString( 1648942661 ) ) ) { RefreshProgress(); }
	}

	/// <summary>
	/// With no host given, this reuses the first open FullScreenDialog or creates one with ShowRed,
	/// so the tree always has a host.
	/// </summary>
	public static TechnologyTreeDialog Open( IHostingDialog host, int[][] layout, Building building )
	{
		if( host == null ) // We 2be nice and always attach it to the fullscreen dialog
		{
			host = UIDialog.GetFirstDialogOfType( typeof( ServiceHub.GUI.Dialog.FullScreenDialog ) ) as IHostingDialog;
			if( host == null )
			{
				host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowRed();
			}
		}

		// The object array carries the layout and building in the same order as
		// _InitializeDialog's parameters.
		TechnologyTreeDialog dialog = CreateDialog<TechnologyTreeDialog>( host, MessageFactory.LookupString( 1648968662 ), new object[] { layout, building } );

		host.HostDialog( dialog );

		return dialog;
	}

	/// <summary>
	/// Uses the main city's type-10 building as the research building, then selects and scrolls to
	/// the technology.
	/// </summary>
	public static TechnologyTreeDialog OpenForTechnology( IHostingDialog host, int[][] layout, int technologyId )
	{
		TechnologyTreeDialog dialog = null;
		// Returns null and shows a message when FindBuilding(10) finds no building.
		Building lab = PlayerState.Current.MainCity.FindBuilding( 10 );

		if( lab != null )
		{
			dialog = Open( host, layout, lab );
			// Runs after Open returns; ScrollToTechnology does nothing while nodes is still null.
			dialog.ScrollToTechnology( technologyId );
		}
		else { MessageBox2.ShowUntilTapped( Localization.Get( MessageFactory.LookupString( 1648932001 ) ) ); }

		return dialog;
	}

	/// <summary>
	/// Reads selectedNode when the confirmation fires, not when the buy button was clicked.
	/// </summary>
	private void OnPayConfirmed()
	{
		building.StartTechnologyUpgrade( PlayerState.Current, selectedNode.GetTechnology().TypeId, ServerClock.GetTime() );
	}

	/// <summary>
	/// Only button index 0 calls RequestTechnologyHelp; any other index does nothing.
	/// </summary>
	private void OnCancelConfirmed( int button )
	{
		if( button == 0 ) { building.RequestTechnologyHelp( PlayerState.Current, selectedNode.GetTechnology().TypeId, ServerClock.GetTime() ); }
	}

	private sealed partial class UpgradePopupContext
	{
		/// <summary>
		/// Keeps the popup and the click context alive for OnItemPicked after OnSpeedUpClick
		/// returns.
		/// </summary>
		internal ItemPickerPopup popup;
		internal ClickContext context;
	}

	/// <summary>
	/// Holds the clicked sender, which anchors the popup, and the dialog that owns the click.
	/// </summary>
	private sealed class ClickContext
	{
		internal GameObject sender;
		internal TechnologyTreeDialog owner;
	}

	private sealed partial class NodeClickContext
	{
		/// <summary>
		/// The node whose click handlers this context supplies, bound once per technology cell in
		/// _InitializeDialog.
		/// </summary>
		internal TechNode node;
		internal TechnologyTreeDialog owner;
	}
}
