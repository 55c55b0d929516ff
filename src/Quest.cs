/// <summary>
/// Holds a quest's target monster id, kill count, success flag and gold reward; the constructor
/// calls Update, which overwrites all four from the JSON object each time it runs.
/// </summary>
public class Quest : Nullable
{
    public int monsterId { get; protected set; }            //잡아야하는 몬스터 아이디
    public int count { get; protected set; }                //잡아야하는 몬스터수
    public bool success { get; protected set; }             //퀘스트 성공
    public int rewardGold { get; protected set; }           //퀘스트 보상


    public Quest(JSONObject data)
    {
        Update(data);
    }

    public void Update(JSONObject data)
    {
        monsterId = data.GetInt("monsterId");
        count = data.GetInt("count");
        success = data.GetBoolean("success");
        rewardGold = data.GetInt("rewardGold");
    }
}
