/// <summary>
/// Enchant systems; Jimon units show ZimonStatCell entries in DragonInfoUI.
/// </summary>
public enum EnchantType
{
	None,
	Jimon,
}
