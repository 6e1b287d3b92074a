/*
 * Wraps the injected data manager with typed queries for the game's local tables: world, mission
 * and achievement saves, players, worlds and themes, questions and answers, inventory,
 * collections, ranks, pending actions and friends. Most methods build SQL text, bind values
 * through ? placeholders given as a string array, and return the models that Find or GetOne
 * produce, or counts parsed from a "total" column. The data manager must be injected before the
 * queries are used. Theme lookups resolve through GetTheme, which substitutes the first theme row
 * for an unknown id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Solmevio.Utils;
using IoC;
using UnityEngine;

public class ModelFactoryUtility : IInitialize  {

	public ModelFactoryUtility () 
	{
	}

	[Inject]
	public IRenrenorDataManager m_pDataManager {private get;set;} 
	public void OnInject()
	{
	}

#region Worldsave:

	public List<Worldsave> GetPlayerWorldSaveList(long iPlayerId, bool bOnlyChanged=false)
	{
		List<Worldsave> lWorldSaveList;

		// With bOnlyChanged only rows flagged changed=1 come back; otherwise all of the player's
		// world saves are returned.
		if(bOnlyChanged)
		{
			lWorldSaveList = m_pDataManager.Find<Worldsave>("select * from worldsave where player_id=? and changed=1",new string[]{iPlayerId.ToString()});
		}else
		{
			lWorldSaveList = m_pDataManager.Find<Worldsave>("select * from worldsave where player_id=?",new string[]{iPlayerId.ToString()});
		}

		return lWorldSaveList;
	}

	public T GetModelUsingSid<T>(RenrenorModelBase pModel) where T : IRenrenorModel, new()
	{
		// The table name and sid both come from the given model, so T must be the model type for
		// that table for the row to map onto it.
		return m_pDataManager.GetOne<T>("select * from "+pModel.GetTableName()+" where sid=? limit 1",new string[]{pModel.GetString("sid")});
	}

	public Worldsave GetPlayerWorldSave(long iPlayerId, long iWorldId)
	{
		Worldsave pWorldSave = m_pDataManager.GetOne<Worldsave>("select * from worldsave where player_id=? and world_id=? limit 1",new string[]{iPlayerId.ToString(),iWorldId.ToString()});

		return pWorldSave;
	}
#endregion

#region Missionsave:
	
	public List<Missionsave> GetPlayerMissionSaveList(long iPlayerId, bool bOnlyChanged=false)
	{
		List<Missionsave> lWorldSaveList;
		
		if(bOnlyChanged)
		{
			// The same changed=1 filter as for world saves, applied to mission saves.
			lWorldSaveList = m_pDataManager.Find<Missionsave>("select * from missionsave where player_id=? and changed=1",new string[]{iPlayerId.ToString()});
		}else
		{
			lWorldSaveList = m_pDataManager.Find<Missionsave>("select * from missionsave where player_id=?",new string[]{iPlayerId.ToString()});
		}	
		
		return lWorldSaveList;
	} 
	
	public Missionsave GetPlayerMissionSave(long iPlayerId, long iMissinoId)
	{
		Missionsave pMissionSave = m_pDataManager.GetOne<Missionsave>("select * from missionsave where player_id=? and mission_id=? limit 1",new string[]{iPlayerId.ToString(),iMissinoId.ToString()});
		
		return pMissionSave;
	}

#endregion

#region Player:

	public Player SearchPlayerByHisIdentity(Player pPlayerIdentity)
	{
		// Matches on uid first and falls back to device_uid only when no uid match is found, so a
		// uid match wins even if the device id points to another row.
		Player pPlayer = m_pDataManager.GetOne<Player>("select * from player where uid=? limit 1",new string[]{pPlayerIdentity.uid});


		if( pPlayer == null)
		{
			pPlayer = m_pDataManager.GetOne<Player>("select * from player where device_uid=? limit 1",new string[]{pPlayerIdentity.device_uid});
		}

		return pPlayer;
	}

	public Player SearchPlayerById(long iId)
	{
		Player pPlayer = m_pDataManager.GetOne<Player>("select * from player where id=? limit 1",new string[]{iId.ToString()});
		
		return pPlayer;
	}

	public List<Player> SearchPlayersById(params long[] vId)
	{
		// A list of ids cannot bind to one ? placeholder, so the ids are joined and spliced into
		// the SQL text: ids 3 and 7 give "id in (3,7)", and no values are bound.
		string sId = RenrenorStringUtilitiy.ArrayToStringDelimited(vId,",");

		List<Player> lPlayers = m_pDataManager.Find<Player>("select * from player where id in ("+sId+")",new string[]{});
		
		return lPlayers;
	}
	
#endregion Player:

#region World:

	public List<World> GetAvailableWorlds()
	{
		// Worlds come back in ascending priority order.
		return m_pDataManager.Find<World>("select * from world order by priority asc",new string[]{});
	}

	
	public List<Mission> GetMissionsFromWorld(long iWorldId)
	{
		return m_pDataManager.Find<Mission>("select * from mission where world_id=?",new string[]{iWorldId.ToString()});
	}

	public Theme GetTheme(long iThemeId)
	{
		Theme pTheme = null;
		
		pTheme = m_pDataManager.GetOne<Theme>("select * from theme where id=? limit 1",new string[]{iThemeId.ToString()});
		if(pTheme == null)
		{
			// An unknown id falls back to the first theme row, so null comes back only if that
			// second query also finds nothing.
			pTheme = m_pDataManager.GetOne<Theme>("select * from theme limit 1",new string[]{});
		}

		return pTheme;
	}

	public Theme GetThemeFromMission(long iMissionId)
	{
		// Only the first missiontheme row for the mission is used, even when several exist.
		Missiontheme pMissiontheme = m_pDataManager.GetOne<Missiontheme>("select * from missiontheme where mission_id=? limit 1",new string[]{iMissionId.ToString()});

		Theme pTheme = GetTheme(pMissiontheme.theme_id);
	
		return pTheme;
	}

	public List<Theme> GetThemesFromMission(long iMissionId)
	{
		List<Theme> lTheme = new List<Theme>();
		List<Missiontheme> lMissiontheme = m_pDataManager.Find<Missiontheme>("select * from missiontheme where mission_id=?",new string[]{iMissionId.ToString()});

		foreach(Missiontheme pMissiontheme in lMissiontheme)
		{
			// Each link goes through GetTheme, so a link to a missing theme adds the fallback
			// theme; the list has one entry per link and may repeat themes.
			Theme pTheme = GetTheme(pMissiontheme.theme_id);
			lTheme.Add(pTheme);
		}
		
		return lTheme;

	}

	public long[] GetThemesIdFromMission(long iMissionId)
	{
		List<Missiontheme> lMissiontheme = m_pDataManager.Find<Missiontheme>("select * from missiontheme where mission_id=?",new string[]{iMissionId.ToString()});
		
		// The array is sized from the link count and filled in the order Find returns the rows.
		long[] vIDS = new long[lMissiontheme.Count];

		int iIndex = 0;

		foreach(Missiontheme pMissiontheme in lMissiontheme)
		{
			vIDS[iIndex] = pMissiontheme.theme_id;
			iIndex++;
		}
		
		return vIDS;
	}


	public List<Theme> GetThemesFromWorld(long iWorldId)
	{
		List<Theme> lTheme = new List<Theme>();
		// Rows of the worldtheme table are read into the Missiontheme model, and only their
		// theme_id is used.
		List<Missiontheme> lMissiontheme = m_pDataManager.Find<Missiontheme>("select * from worldtheme where world_id=?",new string[]{iWorldId.ToString()});
		
		foreach(Missiontheme pMissiontheme in lMissiontheme)
		{
			Theme pTheme = GetTheme(pMissiontheme.theme_id);
			lTheme.Add(pTheme);
		}
		
		return lTheme;
		
	}

	public List<Theme> GetAvailableThemes()
	{
		return m_pDataManager.Find<Theme>("select * from theme",new string[]{});
	}
#endregion

#region Question:

	public int GetTotalThemes()
	{
		Dictionary<string,string> pReturnedRow = null;
		
		pReturnedRow = m_pDataManager.ExecuteQuery("select count(id) as total from theme",new string[]{"2"});
		
		int iTotal = 0;
		// Gives 0 when no row or no total column comes back; int.Parse throws if the column is not
		// an integer string.
		if( pReturnedRow != null && pReturnedRow.ContainsKey("total"))
		{
			iTotal = int.Parse(pReturnedRow["total"]);
		}
		return iTotal;
	}

	public int GetTotalQuestion(long iThemeId, int iDifficult = 0)
	{
		Dictionary<string,string> pReturnedRow = null;
		

		// A difficulty of 0 or below counts questions of every difficulty in the theme.
		if(iDifficult > 0)
		{
			pReturnedRow = m_pDataManager.ExecuteQuery("select count(id) as total from question where theme_id=? and difficult=?",new string[]{"2",iThemeId.ToString(),iDifficult.ToString()});
		}
		else
		{
			pReturnedRow = m_pDataManager.ExecuteQuery("select count(id) as total from question where theme_id=?",new string[]{"2",iThemeId.ToString()});

		}


		int iTotal = 0;
		if( pReturnedRow != null && pReturnedRow.ContainsKey("total"))
		{
			iTotal = int.Parse(pReturnedRow["total"]);
		}

		return iTotal;
	}

	public int GetKnowQuestionTotal(long iThemeId=-1)
	{
		Dictionary<string,string> pReturnedRow = null;
		
		
		// The default -1, or any id of 0 or below, counts known questions across all themes.
		if(iThemeId > 0)
		{
			pReturnedRow = m_pDataManager.ExecuteQuery("select count(id) as total from knownquestion where theme_id=?",new string[]{"1",iThemeId.ToString()});
		}
		else
		{
			pReturnedRow = m_pDataManager.ExecuteQuery("select count(id) as total from knownquestion",new string[]{"1"});
			
		}
		
		
		int iTotal = 0;
		if( pReturnedRow != null && pReturnedRow.ContainsKey("total"))
		{
			iTotal = int.Parse(pReturnedRow["total"]);
		}
		
		return iTotal;
	}

	public List<long> GetKnowQuestionIdList(long iThemeId=-1)
	{
		List<Knownquestion> lKnownQuestions;
		if(iThemeId > 0)
		{
			// Only question_id is selected, and only that field is read from each returned model.
			lKnownQuestions = m_pDataManager.Find<Knownquestion>("select question_id from knownquestion where theme_id=?",new string[]{iThemeId.ToString()});
		}
		else
		{
			lKnownQuestions = m_pDataManager.Find<Knownquestion>("select question_id from knownquestion",new string[]{});

		}

		List<long> lIdQuestions = new List<long>();
		foreach(Knownquestion pKnownquestion in lKnownQuestions)
		{
			lIdQuestions.Add(pKnownquestion.question_id);
		}
		
		return lIdQuestions;
	}

	public Question GetQuestion(long iId)
	{
		Question pQuestion = m_pDataManager.GetOne<Question>("select * from question where id=?  limit 1",new string[]{iId.ToString()});
		return pQuestion;
	}

	public Question GetThemeQuestion(long iThemeId, int iDifficult, int iLimit=1, bool bIgnoreKnownQuestions=false)
	{
		Question pQuestion;

		if(bIgnoreKnownQuestions)
		{
			List<long> lKnownQuestions = GetKnowQuestionIdList(iThemeId);
			// Known questions shrink the range the random row is chosen from, but never below 1: a
			// limit of 10 with 3 known gives 7, and with 12 known gives 1.
			iLimit = Mathf.Max(1,iLimit-lKnownQuestions.Count);

			// Random.Range with int arguments excludes the upper bound, so the offset runs from 0
			// to iLimit-1; the "offset,1" limit then skips that many matching rows and takes one.
			// With 7, this picks one of the first 7 unknown questions.
			int iOffset = UnityEngine.Random.Range(0,iLimit);
			
			string sLimitString = iOffset+",1";
			string sQuestionList = RenrenorStringUtilitiy.ArrayToStringDelimited(lKnownQuestions.ToArray(),",");
			pQuestion = m_pDataManager.GetOne<Question>("select * from question where theme_id=? and difficult=? and id not in("+sQuestionList+") limit "+sLimitString,new string[]{iThemeId.ToString(),iDifficult.ToString()});
		}
		else
		{
			// With the default iLimit of 1 the offset is always 0, giving the first matching row.
			int iOffset = UnityEngine.Random.Range(0,iLimit);
			
			string sLimitString = iOffset+",1";
			pQuestion = m_pDataManager.GetOne<Question>("select * from question where theme_id=? and difficult=? limit "+sLimitString,new string[]{iThemeId.ToString(),iDifficult.ToString()});
		}

		return pQuestion;
	}

	public Question GetThemeQuestionIgnoringKnown(long iThemeId, int iDifficult, string sKnownQuestions, string sLimit)
	{
		Question pQuestion;

		// Both the known id list and the limit text pass through ToSafeNumberList before being
		// spliced in, so a limit of "5,1" is kept as it is while non-numeric parts are dropped.
		pQuestion = m_pDataManager.GetOne<Question>("select * from question where theme_id=? and difficult=? and id not in("+ToSafeNumberList(sKnownQuestions)+") limit "+ToSafeNumberList(sLimit),new string[]{iThemeId.ToString(),iDifficult.ToString()});

		return pQuestion;
	}

	/// <summary>
	/// Rebuilds a comma list from only the parts that parse as long after trimming, written back in
	/// plain digit form: " 3, 04,abc" becomes "3,4". Null or empty input gives an empty string, as
	/// does input with no numeric part.
	/// </summary>
	private static string ToSafeNumberList(string sValue)
	{
		if(string.IsNullOrEmpty(sValue))
		{
			return string.Empty;
		}

		List<string> lParts = new List<string>();
		foreach(string sPart in sValue.Split(','))
		{
			long iValue;
			if(long.TryParse(sPart.Trim(), out iValue))
			{
				lParts.Add(iValue.ToString());
			}
		}

		return string.Join(",", lParts.ToArray());
	}

	public List<Answer> GetAnswersFromQuestion(long iQuestionId)
	{
		return m_pDataManager.Find<Answer>("select * from answer where question_id=?",new string[]{iQuestionId.ToString()});
	}
#endregion
#region Collection
	public List<Inventory> GetInventoryFromPlayer(long iPlayerId)
	{
		return m_pDataManager.Find<Inventory>("select * from inventory where player_id=?",new string[]{iPlayerId.ToString()});
	}
	
	public Inventory GetInventoryBySid(string sId)
	{
		Inventory pInventory = m_pDataManager.GetOne<Inventory>("select * from inventory where sid=? limit 1",new string[]{sId.ToString()});
		return pInventory;
	}
	
	public List<Achievementsave> GetAchievementFromPlayer(long iPlayerId, bool bOnlyChanged=false)
	{
		List<Achievementsave> lAchievementSaveList;
		if(bOnlyChanged)
		{
			lAchievementSaveList = m_pDataManager.Find<Achievementsave>("select * from achievementsave where player_id=? and changed=1",new string[]{iPlayerId.ToString()});
		}else
		{
			lAchievementSaveList = m_pDataManager.Find<Achievementsave>("select * from achievementsave where player_id=?",new string[]{iPlayerId.ToString()});
		}
		
		return lAchievementSaveList;
	} 
	
	public Collection GetCollection(string sName)
	{
		// Collections can be fetched by name or by id; if several rows share a name, only the
		// first returned is used.
		Collection pCollection = m_pDataManager.GetOne<Collection>("select * from collection where name=? limit 1",new string[]{sName});
		
		return pCollection;
	}
	
	public Collection GetCollection(long iId)
	{
		Collection pCollection = m_pDataManager.GetOne<Collection>("select * from collection where id=? limit 1",new string[]{iId.ToString()});
		
		return pCollection;
	}

	public Collectionitem GetCollectionItem(string sName)
	{
		Collectionitem pCollectionitem = m_pDataManager.GetOne<Collectionitem>("select * from collectionitem where name=? limit 1",new string[]{sName});
		return pCollectionitem;
	}
	
	public Collectionitem GetCollectionItem(long iId)
	{
		Collectionitem pCollectionitem = m_pDataManager.GetOne<Collectionitem>("select * from collectionitem where id=? limit 1",new string[]{iId.ToString()});
		return pCollectionitem;
	}

	public List<Collectionitem> GetCollectionItems(long iCollectionId)
	{
		List<Collectionitem> lCollectionItems = m_pDataManager.Find<Collectionitem>("select * from collectionitem where collection_id=?",new string[]{iCollectionId.ToString()});
		return lCollectionItems;
	}

	public List<Sprank> GetMissionRank(long iMissionId)
	{
		return m_pDataManager.Find<Sprank>("select * from sprank where mission_id=?",new string[]{iMissionId.ToString()});
	}


#endregion

#region Pending Action:
	
	public List<Pendingaction> GetPendingActions(long iPlayerId)
	{
		return m_pDataManager.Find<Pendingaction>("select * from pendingaction where player_id=?",new string[]{iPlayerId.ToString()});
	}

	public Pendingaction GetPendingActionBySid(string sId)
	{
		return m_pDataManager.GetOne<Pendingaction>("select * from pendingaction where sid=? limit 1",new string[]{sId});
	}
#endregion

#region Friends:

	public void ClearFriendsTable()
	{
		// Deletes every friends row for all players, not just one player's.
		m_pDataManager.ExecuteQuery("delete from friends",new string[]{"1"});
	}

	public List<Friends> GetFriends(long iPlayerId)
	{
		return m_pDataManager.Find<Friends>("select * from friends where player_id=?",new string[]{iPlayerId.ToString()});
	}
	
	public List<PlayerData> GetWorldFriends(long iPlayerId, long iWorldId)
	{
		List<PlayerData> lFriends = new List<PlayerData>();
		// Joins friends to player rows so that only friends of iPlayerId whose current_world
		// equals iWorldId are returned, each converted by FriendFromRow.
		List<Player> lPlayer = m_pDataManager.Find<Player>("select p.* from player as p, friends as f where f.friend_id=p.id and f.player_id=? and p.current_world=?",new string[]{iPlayerId.ToString(), iWorldId.ToString()});

		foreach(Player pPlayer in lPlayer)
		{
			PlayerData pData = FriendFromRow(pPlayer);
			lFriends.Add(pData);
		}

		return lFriends;
	}

	public List<PlayerData> GetMissionFriends(long iPlayerId, long iWorldId, long iMissionId=-1)
	{
		List<PlayerData> lFriends = new List<PlayerData>();
		List<Player> lPlayer = null;

		string sFindPlayer = "select p.* from player as p, friends as f where f.friend_id=p.id and f.player_id=? and p.current_world=?";
		
		// The mission clause and its third bound value are added together, which keeps the
		// placeholder count equal to the value count. An id of 0 or below, including the default
		// -1, leaves all friends in the world.
		if(iMissionId >0)
		{
			sFindPlayer+=" and p.mission_id=?";
			
			lPlayer = m_pDataManager.Find<Player>(sFindPlayer,new string[]{iPlayerId.ToString(), iWorldId.ToString(),iMissionId.ToString()});
		}else
		{
			lPlayer = m_pDataManager.Find<Player>(sFindPlayer ,new string[]{iPlayerId.ToString(), iWorldId.ToString()});
		}

		foreach(Player pPlayer in lPlayer)
		{
			PlayerData pData = FriendFromRow(pPlayer);
			lFriends.Add(pData);
		}
		
		return lFriends;
	}

	/// <summary>
	/// A found friend's PlayerData from its player row: id, name, picture, Facebook id, book and
	/// chapter.
	/// </summary>
	private PlayerData FriendFromRow(Player pPlayer)
	{
		PlayerData pData = new PlayerData();
		pData.SetId(pPlayer.id.ToString());
		pData.Name = pPlayer.name;
		pData.SetImageUrl(pPlayer.image_url);
		pData.SetFacebookId(pPlayer.fb_id);
		// The world and mission values are cast from long to int.
		pData.CurrentBook = (int)pPlayer.current_world;
		pData.SetCurrentMission((int)pPlayer.current_mission);
		return pData;
	}
	
#endregion Friends:

}
