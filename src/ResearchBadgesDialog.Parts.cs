using Mineria.GUI;
using UnityEngine;

public sealed partial class ResearchBadgesDialog
{
  void _OnLayoutItemClick( System.Collections.Generic.List<ItemInfo> layout, int index ) {
    TechnologyTreeDialog.Open( Host, layout[ index ].Slots, _Building );
  }

  /// <summary>
  /// A badge of one technology tree: its title, subtitle and, while one of its technologies is
  /// researched, that one's name and progress.
  /// </summary>
  sealed class ResearchBadge : UIControl {
    public ResearchBadge( GameObject parent ) : base( "ResearchBadge", parent ) {
    }

    public void SetTitle( string title ) {
      UIObject.GetChild<UILabel>( "Title" ).text = title;
    }

    public void SetSubtitle( string subtitle ) {
      UIObject.GetChild<UILabel>( "Subtitle" ).text = subtitle;
    }

    public void ShowResearch( BuildingState technology ) {
      GameObject research = UIObject.GetChild( "Research" );
      research.SetActive( true );
      research.GetChild<UILabel>( "Name" ).text = technology.Info.Name;
      research.GetChild<UISlider>( "Progress" ).value = technology.ResearchProgress;
    }
  }
}
