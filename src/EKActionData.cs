/*
 * Holds one action row from a JSON table: its key, an action type that defaults to Attack, one
 * integer per BasicActionAttribute value, and a flag set of unit status types. Init and Update
 * both go through setDatas, so a later row with the same key rewrites every field instead of
 * merging with it.
 */
using System;
using System.Collections.Generic;
using CytaVan;


/// <summary>
/// 행동 데이터 목록
/// </summary>
public class EKActionData : RHEntity
{
    /// <summary>
    /// Keyed by the enum name as written, not by the lowercase JSON column. After any setDatas call
    /// every BasicActionAttribute name is present, holding 0 when its column was absent.
    /// </summary>
    public Dictionary<string, CSecureVar<int>> attribute = new Dictionary<string, CSecureVar<int>>();

    /// <summary>
    /// The base receives null and Init runs here only when data is given, so a parameterless
    /// instance keeps its empty defaults.
    /// </summary>
    public EKActionData(JSONObject data = null) : base(null)
    {
        if (data != null)
        {
            Init(data);
        }
    }

    /// <summary>
    /// 행동 키
    /// </summary>
    public string key { get; private set; }
    /// <summary>
    /// 행동 타입
    /// </summary>
    public EKActionType actionType { get; private set; }
    /// <summary>
    /// 상태 타입
    /// </summary>
    public EKUnitStatusType statusType { get; private set; }


    /// <summary>
    /// 어트리뷰트 값 가져오기
    /// </summary>
    /// <param name="typeName"></param>
    /// <returns></returns>
    public int GetAttribute(string typeName)
    {
        // Unknown names and null slots yield 0, so callers need no existence check. The lookup is
        // case-sensitive against the enum names.
        if (!attribute.ContainsKey(typeName) || attribute[typeName] == null)
        {
            return 0;
        }

        return attribute[typeName].Get();
    }

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="data"></param>
    public override void Init(JSONObject data)
    {
        base.Init(data);
        setDatas(data);
    }

    /// <summary>
    /// 데이터 갱신
    /// </summary>
    /// <param name="data"></param>
    public override void Update(JSONObject data)
    {
        base.Update(data);
        setDatas(data);
    }

    /// <summary>
    /// 데이터 셋팅
    /// </summary>
    private void setDatas(JSONObject data)
    {
        if (data != null)
        {
            key = data.GetString("key");
            string actiontype = data.GetString("actionType");
            // Empty or single-space cells fall back to Attack.
            if (actiontype != string.Empty && actiontype != " ")
            {
                actionType = Util.Parse<EKActionType>(actiontype);
            }
            else
            {
                actionType = EKActionType.Attack;
            }
            foreach (BasicActionAttribute element in Enum.GetValues(typeof(BasicActionAttribute)))
            {
                int attributeValue = 0;
                if (data.Get(element.ToString().ToLower()) != null)
                {
                    attributeValue = data.GetInt(element.ToString().ToLower());
                }

                // Existing entries are Set in place, so anything holding the secured value sees
                // the new number after an Update.
                if (attribute.ContainsKey(element.ToString()))
                {
                    attribute[element.ToString()].Set(attributeValue);
                }
                else
                {
                    attribute.Add(element.ToString(), new CSecureVar<int>(attributeValue));
                }
            }

            // Reset before OR-ing so flags from an earlier row do not carry over. Any status
            // column above 0 turns its flag on, while a column at 0 or a missing column leaves it
            // off.
            statusType = EKUnitStatusType.None;
            foreach (EKUnitStatusType element in Enum.GetValues(typeof(EKUnitStatusType)))
            {
                int isStatusType = 0;
                if (data.Get(element.ToString().ToLower()) != null)
                {
                    isStatusType = data.GetInt(element.ToString().ToLower());
                }

                if (isStatusType > 0)
                {
                    statusType |= element;
                }
            }
        }
    }
}
