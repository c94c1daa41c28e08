using ServiceHub.Model;
using UnityEngine;

public sealed partial class TechnologyTreeDialog
{
	private sealed partial class NodeClickContext
	{
		internal void gvx( GameObject sender ) { owner.SetSelectedNode( node ); }

		// Both shields (a troop-level technology's and TypeId 31's) show each level's effect.
		internal void gvy( GameObject sender ) { gvz( sender ); }

		internal void gvz( GameObject sender )
		{
			Vector3 point = UICamera.current.GetComponent<Camera>().WorldToScreenPoint( sender.transform.position ) / ScreenInfo.pdo();
			LevelInfoDialog.Create( new Rect( point.x, point.y, 256, 160 ), node.GetTechnology() );
		}
	}

	private sealed partial class UpgradePopupContext
	{
		// Each picked item takes its time off the research that is selected then.
		internal void gvs( Item item ) { context.owner.building.ReduceTechnologyTime( PlayerState.Current, context.owner.selectedNode.GetTechnology().TypeId, item.Type, 1, ServerClock.GetTime() ); }
	}
}
