/// <summary>
/// Enchant outcomes: success, fail or destroy.
/// </summary>
public enum EnchantSuccessType
{
	success,
	fail,
	destroy,
}
