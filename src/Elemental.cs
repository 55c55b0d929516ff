/// <summary>
/// A unit's element; DragonInfoUI lower-cases it into attribute_ sprite names.
/// </summary>
public enum Elemental
{
	Egg,
	Fire,
	Water,
	Wind,
	Earth,
	Light,
	Dark,
	None,
}
