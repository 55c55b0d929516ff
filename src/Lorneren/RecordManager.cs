/*
 * Loads a recorded PVP battle for replay. The header entries of the data list fill player and
 * enemy info, buffs, team buffs, the result and rewards, and the remaining entries are queued as
 * replay frames. Which side counts as the player is decided by matching the current user's ID
 * against the two IDs in the first entry, and every later A/B pair is picked accordingly. During
 * playback, Read dequeues one frame at a time into a single reused RecordData, and ChangeHP maps
 * that frame's team HP onto player and enemy.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

namespace Lorneren
{
    public class RecordManager
    {
        // 플레이어1 전투정보.
        public PlayerInfo playerInfo;

        // 플레이어2 전투정보.
        public PlayerInfo enemyInfo;

        // 플레이어1 계급전 버프 정보.
        public PVPBuffInfo playerBuffInfo;

        // 플레이어2 계급전 버프 정보.
        public PVPBuffInfo enemyBuffInfo;

        // 플레이어1 팀 버프 정보.
        public PVPTeamBuffInfo playerTeamBuff;

        // 플레이어2 팀 버프 정보.
        public PVPTeamBuffInfo enemyTeamBuff;

        // 계급전 결과 정보.
        public PVPResultInfo resultInfo;

        // 리플레이 정보.
        public Queue<List<object>> recordDatas = new Queue<List<object>>();

        /// <summary>
        /// Holds team1 or team2 from the header; the code tests only for "A" and treats every other
        /// value as the B side.
        /// </summary>
        public string playerTeam { get; private set; }
        /// <summary>
        /// Left at its previous value when the current user matches neither ID.
        /// </summary>
        public int EnemyUserID { get; protected set; }

        public event Action OnTotalHPChange;
        public int playerTotalHP { get; private set; }
        public int playerCurrentHP { get; private set; }
        public int enemyTotalHP { get; private set; }
        public int enemyCurrentHP { get; private set; }

        /// <summary>
        /// One instance shared by every Read, so a returned frame is overwritten by the next call.
        /// </summary>
        public RecordData readRecordData { get; private set; }

        /// <summary>
        /// Without data, this falls back to the "recorddata" resource. The shared RecordData is
        /// created first, so Read can run even if nothing loads.
        /// </summary>
        public RecordManager(List<List<object>> datas = null)
        {
            readRecordData = new RecordData(null);

            if (datas != null)
            {
                SetData(datas);
            }
            else
            {
                LoadLocalFile("recorddata");
            }
        }

        public void LoadLocalFile(string fileName)
        {
            // The resource text is wrapped as the value of a key named after the file, e.g.
            // {"recorddata" : [...]}, so GetList can pull the list back out by fileName. SetData
            // runs only when GetList returns a list; otherwise the queue keeps its earlier
            // contents.
            StringBuilder jsonStringBuilder = new StringBuilder();

            TextAsset ta = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
            if (ta != null)
            {
                jsonStringBuilder.Append("{");
                jsonStringBuilder.Append(string.Format("\"{0}\" : {1}", fileName, ta.text));
                jsonStringBuilder.Append("}");
            }

            JSONObject jsonObject = new JSONObject(jsonStringBuilder.ToString());

            var recordDatas1 = jsonObject.GetList<List<object>>(fileName);
            if (recordDatas1 != null)
            {
                SetData(recordDatas1);
            }
        }

        /// <summary>
        /// 데이터 세팅.
        /// </summary>
        /// <param name="datas"></param>
        public void SetData(List<List<object>> datas)
        {
            recordDatas.Clear();

            if (datas != null)
            {
                List<object> tempData = null;

                // [팀 이름, 유저 ID]
                tempData = datas[0];
                // Must run first, because every branch below depends on playerTeam.
                SetPlayerTeam(tempData);

                // 전투정보.
                tempData = datas[1];
                // Positions 1 and 3 hold team A's info and units, and 2 and 4 hold team B's; the
                // side that is A takes the first of each pair.
                if (playerTeam == "A")
                    SetPlayerInfo(tempData);
                else
                    SetEnemyInfo(tempData);

                tempData = datas[2];
                if (playerTeam == "A")
                    SetEnemyInfo(tempData);
                else
                    SetPlayerInfo(tempData);

                // 유닛정보.
                tempData = datas[3];
                if (playerTeam == "A")
                    SetPlayerUnits(tempData);
                else
                    SetEnemyUnits(tempData);

                tempData = datas[4];
                if (playerTeam == "A")
                    SetEnemyUnits(tempData);
                else
                    SetPlayerUnits(tempData);

                // 계급전 버프정보.
                if (playerTeam == "A")
                    tempData = datas[5];
                else
                    tempData = datas[6];
                // Buff lists sit at 5 for team A and 6 for team B; the player gets its own team's
                // list here and the enemy the other at the next call.
                SetBuffInfo(tempData, out playerBuffInfo);

                if (playerTeam == "A")
                    tempData = datas[6];
                else
                    tempData = datas[5];
                SetBuffInfo(tempData, out enemyBuffInfo);

                // 팀 버프정보.
                if (playerTeam == "A")
                    tempData = datas[7];
                else
                    tempData = datas[8];
                // Team buff IDs follow the same A-first pattern at 7 and 8.
                SetTeamBuffInfo(tempData, out playerTeamBuff);

                if (playerTeam == "A")
                    tempData = datas[8];
                else
                    tempData = datas[7];
                SetTeamBuffInfo(tempData, out enemyTeamBuff);

                // 결과정보.
                if (playerTeam == "A")
                    tempData = datas[9];
                else
                    tempData = datas[10];
                // Only the player's own result is read (9 for A, 10 for B), and likewise the
                // rewards below (11 or 12); the other side's entries are skipped.
                SetPVPResult(tempData);

                // 보상정보.
                if (playerTeam == "A")
                    tempData = datas[11];
                else
                    tempData = datas[12];
                SetPVPReward(tempData);

                // Frames start at position 19, so a list of 19 or fewer entries leaves the queue
                // empty.
                for (int i = 19; i < datas.Count; i++)
                {
                    recordDatas.Enqueue(datas[i]);
                }
            }
        }

        /// <summary>
        /// 플레이어 팀 이름, 유저 ID 설정.
        /// </summary>
        /// <param name="data"></param>
        public void SetPlayerTeam(List<object> data)
        {
            // A boxed number must be unboxed to its exact type, so a value boxed as long is
            // unboxed as long before narrowing to int; casting it straight to int would throw
            // InvalidCastException.
            int id1 = data[0] is long ? (int)(long)data[0] : (int)data[0];
            string team1 = (string)data[1];
            int id2 = data[2] is long ? (int)(long)data[2] : (int)data[2];
            string team2 = (string)data[3];

            if (DDUser.Instance.UserID == id1)
            {
                playerTeam = team1;
                EnemyUserID = id2;
            }
            else if (DDUser.Instance.UserID == id2)
            {
                playerTeam = team2;
                EnemyUserID = id1;
            }
            else
            {
                // If the user is neither participant, the player takes team1's side and
                // EnemyUserID is left unchanged.
                Debug.LogError("NotFound TeamName");
                playerTeam = team1;
            }
        }

        /// <summary>
        /// Reads [nickname, level, team power, total HP, winning streak]; a numeric nickname is
        /// turned into text. Total HP also seeds the current HP that ChangeHP later overwrites.
        /// </summary>
        public void SetPlayerInfo(List<object> data)
        {
            playerInfo.nickName = data[0] is long ? ((long)data[0]).ToString() : (data[0] is int ? ((int)data[0]).ToString() : (string)data[0]);
            playerInfo.userLevel = data[1] is long ? (int)(long)data[1] : (int)data[1];
            // Team power accepts double, float, long or int, checked in that order.
            playerInfo.teamPower = data[2] is double ? (double)data[2] : (data[2] is float ? (float)data[2] : (data[2] is long ? (long)data[2] : (int)data[2]));
            playerInfo.totalHP = data[3] is long ? (int)(long)data[3] : (int)data[3];
            playerTotalHP = playerInfo.totalHP;
            playerCurrentHP = playerTotalHP;
            playerInfo.winningStreak = data[4] is long ? (int)(long)data[4] : (int)data[4];
        }

        /// <summary>
        /// Expects units in groups of four entries: the first value of each group is not read, then
        /// come enchant, unit ID and an optional list of soul IDs. Eight entries give two units.
        /// </summary>
        public void SetPlayerUnits(List<object> data)
        {
            playerInfo.equipUnit = new int[data.Count / 4];
            playerInfo.equipUnitEnchant = new int[data.Count / 4];
            playerInfo.equipSoul = new List<List<int>>();
            int index = 0;
            for (int i = 0; i < data.Count; i += 4)
            {
                playerInfo.equipUnitEnchant[index] = data[i + 1] is long ? (int)(long)data[i + 1] : (int)data[i + 1];
                playerInfo.equipUnit[index] = data[i + 2] is long ? (int)(long)data[i + 2] : (int)data[i + 2];
                playerInfo.equipSoul.Add(new List<int>());
                // Every unit still gets a soul list, left empty when the fourth value is null or
                // not a list, so equipSoul stays index-aligned with equipUnit.
                if (data[i + 3] != null && data[i + 3] is List<object>)
                {
                    List<object> temp = (List<object>)data[i + 3];
                    if (temp != null)
                    {
                        for (int ii = 0; ii < temp.Count; ii++)
                        {
                            playerInfo.equipSoul[index].Add(temp[ii] is long ? (int)(long)temp[ii] : (int)temp[ii]);
                        }
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Same layout as SetPlayerInfo plus a tier at position 5.
        /// </summary>
        public void SetEnemyInfo(List<object> data)
        {
            enemyInfo.nickName = data[0] is long ? ((long)data[0]).ToString() : (data[0] is int ? ((int)data[0]).ToString() : (string)data[0]);
            enemyInfo.userLevel = data[1] is long ? (int)(long)data[1] : (int)data[1];
            enemyInfo.teamPower = data[2] is double ? (double)data[2] : (data[2] is float ? (float)data[2] : (data[2] is long ? (long)data[2] : (int)data[2]));
            enemyInfo.totalHP = data[3] is long ? (int)(long)data[3] : (int)data[3];
            enemyTotalHP = enemyInfo.totalHP;
            enemyCurrentHP = enemyTotalHP;
            enemyInfo.winningStreak = data[4] is long ? (int)(long)data[4] : (int)data[4];
            enemyInfo.tier = data[5] is long ? (int)(long)data[5] : (int)data[5];
        }

        /// <summary>
        /// Mirrors SetPlayerUnits but fills enemyInfo.
        /// </summary>
        public void SetEnemyUnits(List<object> data)
        {
            enemyInfo.equipUnit = new int[data.Count / 4];
            enemyInfo.equipUnitEnchant = new int[data.Count / 4];
            enemyInfo.equipSoul = new List<List<int>>();
            int index = 0;
            for (int i = 0; i < data.Count; i += 4)
            {
                enemyInfo.equipUnitEnchant[index] = data[i + 1] is long ? (int)(long)data[i + 1] : (int)data[i + 1];
                enemyInfo.equipUnit[index] = data[i + 2] is long ? (int)(long)data[i + 2] : (int)data[i + 2];
                enemyInfo.equipSoul.Add(new List<int>());
                if (data[i + 3] != null && data[i + 3] is List<object>)
                {
                    List<object> temp = (List<object>)data[i + 3];
                    if (temp != null)
                    {
                        for (int ii = 0; ii < temp.Count; ii++)
                        {
                            enemyInfo.equipSoul[index].Add(temp[ii] is long ? (int)(long)temp[ii] : (int)temp[ii]);
                        }
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// 계급전 버프 정보 세팅.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="buffInfo"></param>
        public void SetBuffInfo(List<object> data, out PVPBuffInfo buffInfo)
        {
            buffInfo.HP = 0;
            buffInfo.Attack = 0;
            buffInfo.Defence = 0;
            buffInfo.Evasion = 0;
            buffInfo.Accuracy = 0;
            buffInfo.SkillActicationChance = 0;
            buffInfo.AttackSpeed = 0;
            buffInfo.FixedDamage = 0;
            buffInfo.EnchantRate = 0;
            buffInfo.Gold = 0;
            buffInfo.Exp = 0;
            buffInfo.Capture = 0;
            for (int i = 0; i < data.Count; i++)
            {
                // Each number is unboxed by its own type (double, float, long or int) and
                // converted to float.
                float value = data[i] is double ? (float)(double)data[i] : (data[i] is float ? (float)data[i] : (data[i] is long ? (float)(long)data[i] : (int)data[i]));
                switch (i)
                {
                    case 0:
                        buffInfo.HP = value;
                        break;
                    case 1:
                        buffInfo.Attack = value;
                        break;
                    case 2:
                        buffInfo.Defence = value;
                        break;
                    case 3:
                        buffInfo.Evasion = value;
                        break;
                    case 4:
                        buffInfo.Accuracy = value;
                        break;
                    case 5:
                        buffInfo.SkillActicationChance = value;
                        break;
                    case 6:
                        buffInfo.AttackSpeed = value;
                        break;
                    case 7:
                        buffInfo.FixedDamage = value;
                        break;
                    case 8:
                        buffInfo.EnchantRate = value;
                        break;
                    case 9:
                        buffInfo.Gold = value;
                        break;
                    case 10:
                        buffInfo.Exp = value;
                        break;
                    case 11:
                        buffInfo.Capture = value;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 계급전 팀 버프 정보 세팅.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="teamBuffInfo"></param>
        public void SetTeamBuffInfo(List<object> data, out PVPTeamBuffInfo teamBuffInfo)
        {
            if (data != null && data.Count > 0)
            {
                teamBuffInfo.teamBuffIDs = new int[data.Count];
                for (int i = 0; i < data.Count; i++)
                {
                    teamBuffInfo.teamBuffIDs[i] = data[i] is long ? (int)(long)data[i] : (int)data[i];
                }
            }
            else
            {
                teamBuffInfo.teamBuffIDs = null;
            }
        }

        /// <summary>
        /// 계급전 판 최종 결과 정보 세팅.
        /// </summary>
        /// <param name="data"></param>
        public void SetPVPResult(List<object> data)
        {
            resultInfo.pvpResult = Util.Parse<PVPResult>((string)data[0]);
            resultInfo.prevScore = data[1] is long ? (int)(long)data[1] : (int)data[1];
            resultInfo.currentScore = data[2] is long ? (int)(long)data[2] : (int)data[2];
            resultInfo.prevRank = data[3] is long ? (int)(long)data[3] : (int)data[3];
            resultInfo.currentRank = data[4] is long ? (int)(long)data[4] : (int)data[4];
        }

        /// <summary>
        /// Rewards come in triples of type, ID and quantity. Integer division drops a trailing
        /// partial triple, so 7 values give two rewards and the loop never reads past the last full
        /// triple.
        /// </summary>
        public void SetPVPReward(List<object> data)
        {
            resultInfo.rewardInfos = new RewardInfo[data.Count / 3];
            for (int i = 0; i < resultInfo.rewardInfos.Length; i++)
            {
                int index = i * 3;
                resultInfo.rewardInfos[i].rewardType = data[index] is long ? (int)(long)data[index] : (int)data[index];
                resultInfo.rewardInfos[i].rewardID = data[index + 1] is long ? (int)(long)data[index + 1] : (int)data[index + 1];
                resultInfo.rewardInfos[i].rewardQuantity = data[index + 2] is long ? (int)(long)data[index + 2] : (int)data[index + 2];
            }
        }

        /// <summary>
        /// Picks the frame's A and B team HP by side, then notifies listeners; the total HP values
        /// are not touched here.
        /// </summary>
        public void ChangeHP(RecordData data)
        {
            if (playerTeam == "A")
            {
                playerCurrentHP = data.hitPoint_A_Team;
                enemyCurrentHP = data.hitPoint_B_Team;
            }
            else
            {
                playerCurrentHP = data.hitPoint_B_Team;
                enemyCurrentHP = data.hitPoint_A_Team;
            }

            if (OnTotalHPChange != null)
                OnTotalHPChange();
        }

        /// <summary>
        /// Returns null once the queue is exhausted; otherwise returns the shared readRecordData
        /// refilled from the next frame.
        /// </summary>
        public RecordData Read()
        {
            if (recordDatas.Count > 0)
            {
                readRecordData.SetData(recordDatas.Dequeue());
                return readRecordData;
            }
            return null;
        }
    }
}
