/// <summary>
/// Kinds of shortfall a resource check can report, or None.
/// </summary>
public enum LackType
{
	None,
	EnchantPoint,
	ExpPoint,
	EggPiece,
	DivineStone,
	Item,
}
