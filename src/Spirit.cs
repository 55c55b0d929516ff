using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

#region Spirit
/// <summary>
/// 정령 클래스.
/// 정령이 사용하는 Data 정보를 포함한다.
/// </summary>
public class Spirit : InventoryObject
{
	public static int MAX_ENCHANT = 20;

	#region property
	/// <summary>
	/// 아이디.
	/// </summary>
	public int id { get; protected set; }
	/// <summary>
	/// 강화수치.
	/// </summary>
	public int Enchant { get; protected set; }
	/// <summary>
	/// 스펙 정보의 리스트.
	/// </summary>
	public List<SpiritStat> stats = new List<SpiritStat>();
	/// <summary>
	/// 강화에 필요한 포인트 양.
	/// </summary>
	public int EnchantPoint { get; protected set; }
	/// <summary>
	/// 최대 강화 여부.
	/// </summary>
	public bool isMaxEnchant { get { return Enchant >= MAX_ENCHANT; } }
	/// <summary>
	/// 최대 레벨 도달 여부.
	/// </summary>
	public bool isMaxLevel { get { return SpiritData != null ? SpiritLevelUpTable.GetMaxLevel(SpiritData.grade) <= Level : false; } }
	/// <summary>
	/// 레벨. 
	/// </summary>
	public int Level { get; protected set; }
	/// <summary>
	/// 경험치
	/// </summary>
	public int Exp { get; protected set; }
	/// <summary>
	/// 레벨업에 필요한 경험치.
	/// </summary>
	public int ExpPoint { get; protected set; }
	/// <summary>
	/// 정령의 속성.
	/// </summary>
	public Elemental Elemental { get { return SpiritData != null ? SpiritData.Elemental : global::Elemental.None; } }
	#endregion
	#region override
	public Spirit( JSONObject json )
	{
		Update( json );
	}

	public Spirit( int id , int enchant , string statString )
	{
		this.id = id;
		Enchant = enchant;
		stats.Clear();
		// An empty string would split into one empty entry, so it is skipped to leave stats empty.
		if( 0 < statString.Length ) {
			string[] statArray = statString.Split( '/' );
			for( int i = 0 ; i < statArray.Length ; i++ ) {
				stats.Add( new SpiritStat( statArray[i] ) );
			}
		}
		m_data = SpiritTable.GetData( this.id );
	}

	/// <summary>
	/// 정령을 갱신합니다. 인벤토리 동기화에 사용됩니다.
	/// </summary>
	/// <param name="json"></param>
	public void Update( JSONObject json )
	{
		type = InventoryObject.Type.Spirit;

		//속성
		id = json.GetInt( "soulId" );
		m_data = SpiritTable.GetData( id );
		_key = json.GetInt( "hasSoulId" );
		Level = json.GetInt( "level" );
		Exp = json.GetInt( "exp" );
		ExpPoint = json.GetInt( "expPoint" );
		Enchant = json.GetInt( "reinforcement" );
		EnchantPoint = json.GetInt( "point" );
		// The flag is only overwritten when the key is present; otherwise the previous value is
		// kept.
		if( json.Get( "new" ) != null ) _isNewItem = json.GetBoolean( "new" );

		// 스펙. '/'기준으로 분류한다.
		string stat = json.GetString( "stats" );
		// Update runs again on every inventory sync, so old stats must be dropped or they would
		// pile up.
		stats.Clear();
		if( 0 < stat.Length ) {
			string[] statArray = stat.Split( '/' );
			for( int i = 0 ; i < statArray.Length ; i++ ) {
				stats.Add( new SpiritStat( statArray[i] ) );
			}
		}
	}
	#endregion

	#region utility
	/// <summary>
	/// 정령 분해시 줄 강화 재료의 양.
	/// </summary>
	public int GiveableEnchantPoint
	{
		// Enchant / 10 is integer division, so the multiplier only steps every 10 enchants. Grade
		// 2, enchant 12: 10 * 2.5 * (0.9 + 1) = 47.5, giving 47.
		get { return SpiritData != null ? (int)( 10.0f * Mathf.Pow( 2.5f , SpiritData.grade - 1 ) * ( 0.9 + ( Enchant / 10 ) ) ) : 0; }
	}

	/// <summary>
	/// 정령 분해시 줄 경험치의 양.
	/// </summary>
	public int GiveableExpPoint
	{
		// Enchant 0 still counts as 1, so an unenchanted spirit gives DecomposeExpPoint once;
		// enchant 3 gives it three times.
		get { return SpiritData != null ? SpiritData.DecomposeExpPoint * Mathf.Max( 1,Enchant ) : 0; }
	}

	/// <summary>
	/// 스탯의 고정치와 퍼센트 수치를 반환합니다.
	/// </summary>
	public void GetStatValue( DragonStatus stat , out float f , out float p )
	{
		// Only Fixed and Percent stats of the given status are summed; both outputs are 0 when
		// none match.
		float fSum = 0f;
		float pSum = 0f;
		for( int i = 0 ; i < stats.Count ; i++ ) {
			if( stats[i].status == stat ) {
				if( stats[i].operation == SpiritStat.Operation.Fixed ) {
					fSum += stats[i].Value( Enchant );
				}
				else if( stats[i].operation == SpiritStat.Operation.Percent ) {
					pSum += stats[i].Value(Enchant);
				}
			}
		}
		f = fSum;
		p = pSum;
	}
	#endregion
}
#endregion
