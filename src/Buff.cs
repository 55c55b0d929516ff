/// <summary>
/// One user buff: its type and amount.
/// </summary>
public class Buff : Nullable
{
    public BuffType buffType;
    public float value;

    public Buff(BuffType buffType, float value)
    {
        this.buffType = buffType;
        this.value = value;
    }
}
