/// <summary>
/// Screen-wide state the inventory cells read: which dragon actions the current mode allows.
/// </summary>
public class StatusManager
{
    private static StatusManager s_instance;

    public static StatusManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new StatusManager();
            }
            return s_instance;
        }
    }

    public InventoryCellDragonMode inventoryCellDragonMode = InventoryCellDragonMode.Normal;
}
