/// <summary>
/// Marks a unit's battle-time stats (Lorneren.BattleUnitData implements it).
/// </summary>
public interface IUnitStatus
{
}
