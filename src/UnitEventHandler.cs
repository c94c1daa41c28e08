/// <summary>
/// Delegate that receives a battle unit together with an attack event and returns nothing.
/// </summary>
public delegate void UnitEventHandler(IBattleUnit unit, IAttackEvent attack);
