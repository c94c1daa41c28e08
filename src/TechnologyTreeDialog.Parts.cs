using ServiceHub.Model;
using UnityEngine;

public sealed partial class TechnologyTreeDialog
{
	private sealed partial class NodeClickContext
	{
		internal void SelectNode( GameObject sender ) { owner.SetSelectedNode( node ); }

		// Both shields (a troop-level technology's and TypeId 31's) show each level's effect.
		internal void ShowTroopLevelInfo( GameObject sender ) { ShowLevelInfo( sender ); }

		internal void ShowLevelInfo( GameObject sender )
		{
			Vector3 point = UICamera.current.GetComponent<Camera>().WorldToScreenPoint( sender.transform.position ) / ScreenInfo.GetPixelsPerUnit();
			LevelInfoDialog.Create( new Rect( point.x, point.y, 256, 160 ), node.GetTechnology() );
		}
	}

	private sealed partial class UpgradePopupContext
	{
		// Each picked item takes its time off the research that is selected then.
		internal void OnItemPicked( Item item ) { context.owner.building.ReduceTechnologyTime( PlayerState.Current, context.owner.selectedNode.GetTechnology().TypeId, item.Type, 1, ServerClock.GetTime() ); }
	}
}
