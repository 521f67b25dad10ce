/*
 * Tracks tiered achievements in four categories and tells the game center wrapper once the
 * player's current count reaches a tier's threshold. DataList holds each category's thresholds in
 * ascending order. m_Indexs holds the next unreported tier per category, and SetupIndex rebuilds
 * it at Start from saved progress. UpdateAchievement checks only that next tier and advances by
 * one, so passing several thresholds at once takes several calls. Restore walks every reached tier
 * and re-sends any the game center lists as not completed, but only when signed in and
 * achievements are loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using ElnebexGameCenter;

public class AchievementCtrl : SingletonMono< AchievementCtrl>
{
	public enum Type
	{
		Ball,
		Stage,
		Jump,
		Gem,
		Num
	};

	struct AchieveData
	{
		public int border;
		public string id;
	}
	
	/// <summary>
	/// Each list must stay in ascending border order, because Restore and SetupIndex stop at the
	/// first unmet border. With a Ball count of 12, tiers 1, 5 and 10 count as reached and the walk
	/// stops at 15.
	/// </summary>
	private readonly Dictionary<Type,List<AchieveData>> DataList = new Dictionary<Type, List<AchieveData>>
	{
		{ 
			Type.Ball,
			new List<AchieveData>
			{
				new AchieveData(){ border = 1 , id = ElnebexGameCenter.Achievements.Ball_1.ID() },
				new AchieveData(){ border = 5 , id = ElnebexGameCenter.Achievements.Ball_2.ID() },
				new AchieveData(){ border = 10, id = ElnebexGameCenter.Achievements.Ball_3.ID() },
				new AchieveData(){ border = 15, id = ElnebexGameCenter.Achievements.Ball_4.ID() },
				new AchieveData(){ border = 20, id = ElnebexGameCenter.Achievements.Ball_5.ID() },
				new AchieveData(){ border = 25, id = ElnebexGameCenter.Achievements.Ball_6.ID() },
			}
		},
		{
			Type.Stage, 
			new List<AchieveData>
			{
				new AchieveData(){ border = 1  , id = ElnebexGameCenter.Achievements.StageClear_1.ID() },
				new AchieveData(){ border = 10 , id = ElnebexGameCenter.Achievements.StageClear_2.ID() },
				new AchieveData(){ border = 25 , id = ElnebexGameCenter.Achievements.StageClear_3.ID() },
				new AchieveData(){ border = 50 , id = ElnebexGameCenter.Achievements.StageClear_4.ID() },
				new AchieveData(){ border = 75 , id = ElnebexGameCenter.Achievements.StageClear_5.ID() },
				new AchieveData(){ border = 100, id = ElnebexGameCenter.Achievements.StageClear_6.ID() },
			}
		},
		{
			Type.Jump,
			new List<AchieveData>
			{
				new AchieveData(){ border = 10  , id = ElnebexGameCenter.Achievements.Jump_1.ID() },
				new AchieveData(){ border = 50  , id = ElnebexGameCenter.Achievements.Jump_2.ID() },
				new AchieveData(){ border = 100 , id = ElnebexGameCenter.Achievements.Jump_3.ID() },
				new AchieveData(){ border = 250 , id = ElnebexGameCenter.Achievements.Jump_4.ID() },
				new AchieveData(){ border = 500 , id = ElnebexGameCenter.Achievements.Jump_5.ID() },
				new AchieveData(){ border = 1000, id = ElnebexGameCenter.Achievements.Jump_6.ID() },
			}
		},
		{
			Type.Gem, new List<AchieveData>
			{
				new AchieveData(){ border = 20  , id = ElnebexGameCenter.Achievements.Gem_1.ID() },
				new AchieveData(){ border = 100 , id = ElnebexGameCenter.Achievements.Gem_2.ID() },
				new AchieveData(){ border = 250 , id = ElnebexGameCenter.Achievements.Gem_3.ID() },
				new AchieveData(){ border = 500 , id = ElnebexGameCenter.Achievements.Gem_4.ID() },
				new AchieveData(){ border = 750 , id = ElnebexGameCenter.Achievements.Gem_5.ID() },
				new AchieveData(){ border = 1000, id = ElnebexGameCenter.Achievements.Gem_6.ID() },
				new AchieveData(){ border = 3000, id = ElnebexGameCenter.Achievements.Gem_7.ID() },
			}
		},
	};

	/// <summary>
	/// 各達成状況用インデックス
	/// </summary>
	private Dictionary< Type, int> m_Indexs = new Dictionary<Type,int>
	{
		{ Type.Ball,  0 },
		{ Type.Stage, 0 },
		{ Type.Jump,  0 },
		{ Type.Gem,   0 },
	};
	
	// Use this for initialization
	void Awake()
	{
		// Only the registered instance survives and persists across scene loads; any later copy
		// destroys itself.
		if( this != SingletonMono<AchievementCtrl>.Instance )
		{
			DestroyOnAwake();
			return;
		}
		
		// load
		DontDestroyOnLoad( this.gameObject );
	}
	
	void Start()
	{
		// The index starts past tiers already reached at launch, so UpdateAchievement never
		// reports those; Restore is what re-sends them.
		SetupIndex();
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	/// <summary>
	/// 達成情報を復帰
	/// </summary>
	public void	Restore()
	{
		if (!SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().isSignin)
			return;
		if (!SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().isLoadedAchievement)
			return;
		
		foreach( var pair in DataList )
		{
			int	count = GetCurrentCount( pair.Key );
			foreach( var data in pair.Value )
			{
				// Because of ascending order, the first unmet border means no later tier in this
				// list is reached either.
				if( count < data.border )
					break;
				IAchievement ach = SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().GetAchievementData( data.id );
				// Reached tiers are sent at 100 percent only when the game center does not already
				// mark them completed.
				if( ach.completed == false )
				{
					SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().UpdateAchivement( data.id, 100.0 );
					Debug.Log( "Achievement [" + ach.id + "] Restore" );
				}
			}
		}
	}
	/// <summary>
	/// 達成状況を更新
	/// 現在の達成率に開けて進捗状況を更新していく 残AchieveData数以上の実行は不可
	/// </summary>
	/// <param name="type">達成情報種別</param>
	public void			UpdateAchievement( Type type )
	{
		// An index equal to the list length means every tier is done; returning here keeps
		// GetAchieveData from indexing past the end.
		if( IsCompleted( type ) )
			return;
		
		AchieveData		data	= GetAchieveData( type, m_Indexs[ type ] );
		int				count	= GetCurrentCount( type );
		
		// One tier per call. With Jump count 60 and index 0, this call reports border 10 and moves
		// to index 1; the next call reports border 50 and moves to index 2.
		if( count >= data.border )
		{
			//達成率更新
			SingletonMono<ElnebexGameCenter.ElnebexGameCenter>.I().UpdateAchivement( data.id, 100.0 );
			m_Indexs[ type ]++;
		}
	}
	
	//インデックスの初期化
	private void		SetupIndex()
	{
		// Num is the count sentinel, not a category, so the loop resets exactly the four real
		// types.
		for( int i = 0; i < (int)Type.Num; i++ )
		{
			m_Indexs[ (Type)i ] = 0;
		}
		
		foreach( var pair in DataList )
		{
			int	count = GetCurrentCount( pair.Key );
			foreach( var data in pair.Value )
			{
				if( count < data.border )
					break;
				// The index ends equal to the number of reached tiers. A Gem total of 300 passes
				// 20, 100 and 250, giving index 3, so the next target is 500.
				m_Indexs[ pair.Key ]++;
			}
		}
	}
	
	private bool		IsCompleted( Type type )
	{
		return DataList[ type ].Count <= m_Indexs[ type ];
	}
	
	/// <summary>
	/// 現在の達成状況を取得
	/// </summary>
	/// <param name="type">達成情報種別</param>
	/// <returns>現在状況値</returns>
	private int			GetCurrentCount( Type type )
	{
		int	count = 0;

		switch( type )
		{
		// Counts unlocked avatar ids from 1 up to but not including LARGE_BALL_ID, so id 0 is
		// never counted.
		case Type.Ball:
			//ゲット済みの玉数
			for( int i = 1; i < UserData.LARGE_BALL_ID; i++ )
			{
				if( SingletonMono<UserData>.I().IsAvatarUlocked( i ) )
					count++;
			}
			break;
		// Counts only an unbroken run of clears from stage 0. With stages 0, 1 and 3 cleared, the
		// count is 2.
		case Type.Stage:
			//連続クリア数
			for( int i = 0; i < STAGE.NUM; i++ )
			{
				if( UserData.savedata.stageData[ i ].cleared )
					count++;
				else
					break;
			}
			break;
		case Type.Jump:
			count = UserData.savedata.jump_count;
			break;
		case Type.Gem:
			count = (int)UserData.savedata.gem_total;
			break;
		}
		// Any type without a case, such as Num, yields 0.
		return count;
	}
	
	private AchieveData	GetAchieveData( Type type, int index )
	{
		return DataList[ type ][ index ];
	}
}
