/// <summary>
/// Passes base the fixed value 1 &lt;&lt; 0; a non-null target is valid only while it is upgrading,
/// healing, or working with BuildingTypeId 10.
/// </summary>
public sealed class BuildingSlot : UnitMarchBase
{
	public BuildingSlot( SlotInfo slot, Building source, Building target, bool flag ) : base( slot, source, target, ( 1 << 0 ), flag ) { }
	protected override bool HasValidTarget() { return ( targetObject != null && ( targetObject.IsUpgrading || targetObject.IsHealing || ( targetObject.IsWorking && targetObject.BuildingTypeId == 10 ) ) ); }
}
