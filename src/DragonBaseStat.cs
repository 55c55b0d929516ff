/*
 * Loads base HP, attack and defense per grade and type from the dragonBaseStat table into a static
 * list and looks rows up by id. DragonBaseStatData fills its properties in setDatas after the base
 * Init or Update, and InsertData rebuilds the shared list from each batch.
 */
using System.Collections.Generic;

public class DragonBaseStatData : RHEntity
{
    /// <summary>
    /// Init runs only when data is given; otherwise every property stays at 0.
    /// </summary>
    public DragonBaseStatData(JSONObject data = null) : base(null)
    {
        if (data != null)
            this.Init(data);
    }

    public int Grade
    {
        get; protected set;
    }

    public int Type
    {
        get;
        protected set;
    }

    public int Base_HP
    {
        get; protected set;
    }

    public int Base_ATT
    {
        get; protected set;
    }

    public int Base_DEF
    {
        get; protected set;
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
        Grade = data.GetInt("Grade");
        Type = data.GetInt("Type");
        Base_HP = data.GetInt("Base_HP");
        Base_ATT = data.GetInt("Base_ATT");
        Base_DEF = data.GetInt("Base_DEF");
    }
}

public class DragonBaseStatTable : Lorneren.DataTable
{
    private const string tableName = "dragonBaseStat";

    private static List<DragonBaseStatData> s_datas = new List<DragonBaseStatData>();

    public static List<DragonBaseStatData> Datas
    {
        get
        {
            return s_datas;
        }
    }

    public void loadDatas()
    {
        this.LoadLocalFile(tableName, true);
    }

    /// <summary>
    /// A null list keeps the old contents, while any non-null list, even an empty one, clears first
    /// and then rebuilds. Because every row is a new object, whether Contains filters anything
    /// depends on the entity's equality.
    /// </summary>
    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            Datas.Clear();
            for (int i = 0; i < datas.Count; i++)
            {
                var dragonData = new DragonBaseStatData(datas[i]);
                if (!Datas.Contains(dragonData))
                    Datas.Add(dragonData);
            }
        }
    }

    /// <summary>
    /// This is a linear scan that returns the first row with a matching id, or null when none
    /// matches.
    /// </summary>
    public static DragonBaseStatData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
            if (Datas[i].id == id)
                return Datas[i];
        return null;
    }
}
