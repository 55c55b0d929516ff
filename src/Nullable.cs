/// <summary>
/// Base of the game's model objects: an object reads true while it exists, so callers write `if (obj)`.
/// </summary>
public class Nullable
{
    public static implicit operator bool(Nullable obj)
    {
        return obj != null;
    }
}
