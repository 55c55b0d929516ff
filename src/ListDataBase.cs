/// <summary>
/// Root of the data rows read from the tables; a row reads true while it exists, so callers write `if (row)`.
/// </summary>
[System.Serializable]
public class ListDataBase
{
    public static implicit operator bool(ListDataBase data)
    {
        return data != null;
    }
}
