/*
 * Base for camp-wide stat buffs built on EKUnitStatus. It records which camp a buff affects and
 * resets power to 0 in Init. Update skips the base update entirely while paused. _Clear subtracts
 * attribute.power, and subclasses add on apply and post changes to the buff UI.
 */
using Lorneren;
using CytaVan;
public class param_Base : EKUnitStatus {
    public TObject.CampType campType;
    private CSecureVar<float> se_resume_power=new CSecureVar<float>();
    public float resume_power {
        get {
            return se_resume_power.Get();
        }
        set {
            se_resume_power.Set(value);
        }
    }
    bool m_isPause = false;
    public BuffCell buffCell { get; protected set; }
    public virtual void Init(TObject.CampType campType) {
        this.campType = campType;
        power = 0;
    }
    protected override void _Start() {
        base._Start();
    }
    /// <summary>
    /// Only when a buffCell exists does pausing copy power into resume_power, and resuming set it
    /// back to 0. Without one, only the flag changes.
    /// </summary>
    public void SetPause(bool isPause) {
        this.m_isPause = isPause;
        if(buffCell!=null) {
            if (m_isPause) {
                resume_power = power;
            }
            else {
                resume_power = 0;
            }
        }
    }
    protected override void _Apply(EKUnitStatusData attribute) {
        base._Apply(attribute);
    }
    protected override void _Clear(EKUnitStatusData attribute) {
        power -= attribute.power;
    }

    public override void Update() {
        if (!m_isPause) {
            base.Update();
        }
    }
    /// <summary>
    /// Drops the reference to the UI cell once the buff has ended.
    /// </summary>
    protected override void _End() {
        base._End();
        buffCell = null;
    }

}
