/// <summary>
/// Whether a cell is shown or hidden; Hide comes first, so it is the default value.
/// </summary>
public enum CellStatus
{
	Hide,
	Show,
}
