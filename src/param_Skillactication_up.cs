/// <summary>
/// Skill-activation buff: each apply shows a buff_Skillactication_up message for its camp, adds
/// attribute.power to power and, if a BuffUI exists, posts the amount as SkillActicationChance.
/// Each clear subtracts the same power and posts the negated amount. buffCell keeps whichever cell
/// the latest Add returned.
/// </summary>
public class param_Skillactication_up : param_Base {
    public param_Skillactication_up() {
    }
    protected override void _Start() {
        base._Start();
    }
    protected override void _Apply(EKUnitStatusData attribute) {
        base._Apply(attribute);
        Lorneren.BattleStage.Instance.ShowStatusMessage(campType, EKUnitStatusMessage.MessageType.buff_Skillactication_up);
        power += attribute.power;
        if (UI_Singleton<GameLayer>.Instance.BuffUI) {
            buffCell = UI_Singleton<GameLayer>.Instance.BuffUI.Add(BuffType.SkillActicationChance, attribute.power);
        }
    }
    protected override void _Clear(EKUnitStatusData attribute) {
        power -= attribute.power;
        if (UI_Singleton<GameLayer>.Instance.BuffUI) {
            buffCell = UI_Singleton<GameLayer>.Instance.BuffUI.Add(BuffType.SkillActicationChance, -attribute.power);
        }
    }
    protected override void _End() {
        base._End();
    }
}
