/// <summary>
/// Sort categories: Default, Dragon, Item and Material.
/// </summary>
public enum SortType
{
	Default,
	Dragon,
	Item,
	Material,
}
