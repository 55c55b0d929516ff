// debuff_Poison.cs
using CytaVan;
using UnityEngine;

public class debuff_Poison : EKUnitStatus
{
    /// <summary>
    /// Counts seconds toward the next damage tick and is reset to 0 after each tick.
    /// </summary>
    private float timer;
    private float colorChangeTimer;
    private bool isPupleColor;
    private Color pupleColor = new Color(0f, 1f, 54f / 255f);
    private Color whiteColor = Color.white;

    /// <summary>
    /// The base calls _Start only when the first entry enters an empty map, so the tint is applied
    /// once per poisoning; any temporary color change is stopped first so it can't override the
    /// tint.
    /// </summary>
    protected override void _Start()
    {
        base._Start();
        SetModelColor(true);
    }

    public void SetModelColor(bool isPulpe)
    {
        if (isPulpe)
        {
            owner.StopTemporaryColorChange();
            owner.SetModelColor(pupleColor);
        }
        else
        {
            owner.SetModelColor(whiteColor);
        }

        isPupleColor = isPulpe;
    }

    public override void Enter(string skillId, EKSkillData.Attribute attribute)
    {
        base.Enter(skillId, attribute);

        // Every Enter, even a repeated or weaker one, restarts the one-second damage timer and
        // shows the poison head effect.
        timer = 0;

        owner.ShowStatusHeadEffect(Lorneren.BattleUnit.StatusHeadEffectType.Poison);
    }

    protected override void _Apply(EKUnitStatusData attribute)
    {
        base._Apply(attribute);
        owner.statusMessage.ShowMessage(EKUnitStatusMessage.MessageType.debuff_Posion);
        power += attribute.power;
    }

    public override void Update()
    {
        timer += Time.deltaTime;
        if (timer >= 1f)
        {
            if (owner != null)
            {
                // Deals power percent of current HP, floored, at least 1: power 5 at 300 HP deals
                // 15, and at 10 HP the 0.5 is raised to 1.
                owner.Damage(Mathf.FloorToInt(Mathf.Max(1, owner.battleUnitData.CurrentHP * (power / 100f))), false, false, string.Empty, string.Empty);
            }
            timer = 0;
        }

        // 독 포션 사용 체크
        if (owner != null)
        {
            // Checked every frame while poisoned, not only on damage ticks.
            owner.CheckCurePotionUse();
        }

        // Runs last so the base can still age Time entries and possibly end the status in this
        // same frame.
        base.Update();
    }

    protected override void _Clear(EKUnitStatusData attribute)
    {
        power -= attribute.power;
    }
    
    protected override void _End()
    {
        // The base unsubscribes and zeroes power first, then the head effect is hidden and the
        // model returns to white.
        base._End();

        owner.HideStatusHeadEffect(Lorneren.BattleUnit.StatusHeadEffectType.Poison);

        SetModelColor(false);
    }
}
