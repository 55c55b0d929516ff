using System.Collections.Generic;

/// <summary>
/// Stage row: type, background music, the element a stage allows, and its monsters. Monster ids
/// are slash-separated, e.g. "MonsterIDs": "101/102"; BossID appears every MaxWave waves.
/// </summary>
public class StageData : RHEntity
{
    public StageType stageType = StageType.None;
    public Elemental UseElemental = Elemental.None;
    public List<int> MonsterIDs = new List<int>();

    public StageData(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
    }

    public string BGM { get; protected set; }
    public bool isPVP { get; protected set; }
    public int BossID { get; protected set; }
    public int MaxWave { get; protected set; }

    /// <summary>
    /// A stage without an element accepts every unit.
    /// </summary>
    public bool CheckUseElemental(Elemental elemental)
    {
        return UseElemental == Elemental.None || UseElemental == elemental;
    }

    public override void Init(JSONObject data)
    {
        base.Init(data);
        setDatas(data);
    }

    public override void Update(JSONObject data)
    {
        base.Update(data);
        setDatas(data);
    }

    private void setDatas(JSONObject data)
    {
        stageType = string.IsNullOrEmpty(data.GetString("StageType")) ? StageType.None : Util.Parse<StageType>(data.GetString("StageType"));
        UseElemental = string.IsNullOrEmpty(data.GetString("UseElemental")) ? Elemental.None : Util.Parse<Elemental>(data.GetString("UseElemental"));
        BGM = data.GetString("BGM");
        isPVP = 1 == data.GetInt("IsPVP");
        BossID = data.GetInt("BossID");
        MaxWave = data.GetInt("MaxWave");

        MonsterIDs.Clear();
        if (!string.IsNullOrEmpty(data.GetString("MonsterIDs")))
        {
            string[] s = data.GetString("MonsterIDs").Split('/');
            for (int i = 0; i < s.Length; i++)
                MonsterIDs.Add(int.Parse(s[i]));
        }
    }
}
