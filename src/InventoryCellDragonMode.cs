/// <summary>
/// Dragon display modes of an inventory cell; Normal is the default value.
/// </summary>
public enum InventoryCellDragonMode
{
	Normal,
	EquipNotEnchant,
	NotDisposition,
	EquipNotEnchantAndNotDisposition,
}
