/*
 * Declares an empty ListDataBase subclass with a parameterless constructor.
 */
using Spine.Unity;

public class TacticsItem : ListDataBase
{
    public TacticsItem()
    {
        
    }
}
