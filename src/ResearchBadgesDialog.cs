/*
 * Fills a scrollable grid with research badges for a building, and each badge opens a technology
 * tree. When the notification list supplies a layout, one badge is made for each layout entry that
 * has an available technology, in priority order. Otherwise three fixed badges are built for the
 * primary, secondary and elite trees. A badge shows the technology being researched when one of
 * its technologies is in progress. The back action rebuilds a fresh dialog for the same building.
 */
using System.Collections.Generic;
using Mineria.GUI;
using ServiceHub.GUI.Dialog;

public sealed partial class ResearchBadgesDialog : ScrollableGridDialog {
  Building _Building;

  public ResearchBadgesDialog() {
  }

  #region Public Methods
  public static ResearchBadgesDialog ShowFor( Building building ) {
    return Create( FullScreenDialog.ShowRed(), building );
  }

  public static ResearchBadgesDialog Create( IHostingDialog host, Building building ) {
    // With no host given, the first open full-screen dialog is reused, and a new red one is opened
    // only if none exists.
    if ( host == null ) {
      host = UIDialog.GetFirstDialogOfType( typeof( FullScreenDialog ) ) as IHostingDialog;
      if ( host == null ) {
        host = FullScreenDialog.ShowRed();
      }
    }
    ResearchBadgesDialog dialog = UIDialog.CreateDialog< ResearchBadgesDialog >( host, MessageFactory.LookupString( 1648946041 ), building );
    host.HostDialog( dialog );
    return dialog;
  }

  /// <summary>
  /// Gets this window's back action.
  /// </summary>
  public override IHostedDialogBackAction BackAction {
    get {
      // Going back creates a new instance through _MakeNextDialog rather than reusing this one,
      // keeping the stored building.
      return new SimpleGoBackAction( _MakeNextDialog, GetType() );
    }
  }
  #endregion

  #region Private Methods
  IHostedDialog _MakeNextDialog( IHostingDialog host, IHostedDialog prev ) {
    return UIDialog.CreateDialog< ResearchBadgesDialog >( host, MessageFactory.LookupString( 1648946041 ), _Building );
  }

  protected override void _InitializeBadges( UnityEngine.GameObject templateobj, object postobject ) {
    // Null when the post object is not a Building.
    _Building = postobject as Building;

    SetTitle( Localization.Get( MessageFactory.LookupString( 1648968032 ) ) );

    Layout = LayoutMode.Both;
    FixedCellSpacing = true;
    IsCompact = false;
    ShowResourceHeader = false;

    ItemInfo[] layout = NotificationList.Current.Layout;

    if ( layout != null ) {
      List<ItemInfo> sortedLayout = new List<ItemInfo>();
      sortedLayout.AddRange( layout );
      // Sorted into a copy so the shared layout array keeps its order; lower Priority values come
      // first.
      sortedLayout.Sort( _CompareByPriority );

      for ( int idx = 0; idx < sortedLayout.Count; idx++ ) {
        if ( !_IsAnyUnlocked( sortedLayout[ idx ].Slots ) ) {
          continue;
        }
        ResearchBadge btn = new ResearchBadge( templateobj );
        UIPrefabLoader loader = btn.UIObject.GetComponent<UIPrefabLoader>();
        loader.Scale = UnityEngine.Vector3.one;
        loader.Offset = new UnityEngine.Vector3( 0f, -10f, -0.01f );
        loader.Width = 428;
        loader.Height = 340;
        loader.Depth = 25;
        btn.SetTitle( Localization.Get( sortedLayout[ idx ].Title ) );
        btn.SetSubtitle( sortedLayout[ idx ].Subtitle );
        // The for loop variable is shared by all iterations, so each closure needs its own copy;
        // without it every badge would receive the final value of idx, one past the end of the
        // list.
        int myidx = idx;
        MineriaExtensions.GetEventListener( btn.UIObject ).onClick = ( go ) => {
          _OnLayoutItemClick( sortedLayout, myidx );
        };
        // Only the first technology being researched that belongs to this entry's slots is shown.
        foreach ( BuildingState tech in PlayerState.Current.Technologies ) {
          if ( tech.IsResearching && _ContainsTech( tech.TypeId, sortedLayout[ idx ].Slots ) ) {
            btn.ShowResearch( tech );
            break;
          }
        }
        Controls.Add( btn );
      }
    } else {
      ResearchBadge primary = new ResearchBadge( templateobj );
      primary.SetTitle( Localization.Get( MessageFactory.LookupString( 1648946482 ) ) );
      primary.UIObject.GetComponent<UIPrefabLoader>().Offset = new UnityEngine.Vector3( 0f, -25f, -0.01f );
      primary.SetSubtitle( MessageFactory.LookupString( 1648967958 ) );
      MineriaExtensions.GetEventListener( primary.UIObject ).onClick = _OnClickPrimary;
      Controls.Add( primary );

      ResearchBadge secondary = new ResearchBadge( templateobj );
      secondary.SetTitle( Localization.Get( MessageFactory.LookupString( 1648967991 ) ) );
      secondary.UIObject.GetComponent<UIPrefabLoader>().Offset = new UnityEngine.Vector3( 0f, -35f, -0.01f );
      secondary.SetSubtitle( MessageFactory.LookupString( 1648967891 ) );
      MineriaExtensions.GetEventListener( secondary.UIObject ).onClick = _OnClickSecondary;
      Controls.Add( secondary );

      ResearchBadge elite = new ResearchBadge( templateobj );
      elite.SetTitle( Localization.Get( MessageFactory.LookupString( 1648967922 ) ) );
      elite.UIObject.GetComponent<UIPrefabLoader>().Offset = new UnityEngine.Vector3( 0f, -20f, -0.01f );
      elite.SetSubtitle( MessageFactory.LookupString( 1648967914 ) );
      MineriaExtensions.GetEventListener( elite.UIObject ).onClick = _OnClickElite;
      // The elite badge is greyed when elite units are disabled or no elite technology is
      // available; greying does not block its click handler.
      if ( !NotificationList.Current.EnableEliteUnit ) {
        MineriaExtensions.Grayscale( elite.UIObject, true );
      }
      if ( !_IsAnyUnlocked( NotificationList.Current.EliteTechTree ) ) {
        MineriaExtensions.Grayscale( elite.UIObject, true );
      }
      Controls.Add( elite );

      // At most one badge shows progress. The first researching technology found in any tree ends
      // the loop, with trees checked in the order primary, secondary, then elite. Researching
      // technologies that belong to none of them are passed over.
      foreach ( BuildingState tech in PlayerState.Current.Technologies ) {
        if ( tech.IsResearching ) {
          if ( _ContainsTech( tech.TypeId, NotificationList.Current.PrimaryTechTree ) ) {
            primary.ShowResearch( tech );
            break;
          }
          if ( _ContainsTech( tech.TypeId, NotificationList.Current.SecondaryTechTree ) ) {
            secondary.ShowResearch( tech );
            break;
          }
          if ( _ContainsTech( tech.TypeId, NotificationList.Current.EliteTechTree ) ) {
            elite.ShowResearch( tech );
            break;
          }
        }
      }
    }
  }

  bool _IsAnyUnlocked( int[][] techs ) {
    bool unlocked = false;

    if ( techs != null ) {
      for ( int i = 0; i < techs.Length; i++ ) {
        int[] row = techs[ i ];
        if ( row != null ) {
          foreach ( int tech in row ) {
            // Negative ids and null rows are skipped; for rows {-1, 3} and {7} with only 7
            // available, the result is true.
            if ( tech >= 0 && NotificationList.Current.IsTechAvailable( tech ) ) {
              unlocked = true;
              break;
            }
          }
        }
        if ( unlocked ) {
          break;
        }
      }
    }
    return unlocked;
  }

  bool _ContainsTech( int techId, int[][] techs ) {
    bool found = false;

    if ( techs != null ) {
      for ( int i = 0; i < techs.Length && !found; i++ ) {
        // Null rows are skipped and the search stops at the first match; unlike _IsAnyUnlocked,
        // negative ids are compared too.
        for ( int j = 0; techs[ i ] != null && j < techs[ i ].Length && !found; j++ ) {
          if ( techs[ i ][ j ] == techId ) {
            found = true;
          }
        }
      }
    }
    return found;
  }

  static int _CompareByPriority( ItemInfo a, ItemInfo b ) {
    return a.Priority - b.Priority;
  }

  void _OnClickPrimary( UnityEngine.GameObject go ) {
    TechnologyTreeDialog.Open( Host, NotificationList.Current.PrimaryTechTree, _Building );
  }

  void _OnClickSecondary( UnityEngine.GameObject go ) {
    TechnologyTreeDialog.Open( Host, NotificationList.Current.SecondaryTechTree, _Building );
  }

  void _OnClickElite( UnityEngine.GameObject go ) {
    // Rechecked on click because the greyed badge still receives taps; when elite units are
    // disabled, a message is shown until tapped instead of the tree.
    if ( NotificationList.Current.EnableEliteUnit ) {
      TechnologyTreeDialog.Open( Host, NotificationList.Current.EliteTechTree, _Building );
    } else {
      MessageBox2.ShowUntilTapped( Localization.Get( MessageFactory.LookupString( 1648918748 ) ) );
    }
  }
  #endregion
}
