/*
 * Drives a compact ranking panel made of child RankingPlayer rows. SetupRanking parses a server
 * result into PlayerData, adds the local player, sorts the list and hands it to LoadRankingList,
 * which fills as many rows as it can and clears the rest. Update polls the web service every
 * frame. While the service isn't ready, an open panel is closed, the unavailable notice is shown
 * and the rows are cleared. A click toggles the panel only when the collider is enabled, the
 * pointer isn't over UI and the server is ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;

public class SmallRanking : MonoBehaviour
{
	[SerializeField]	private List<Transform>					rankingAvatarsPositions;
    [SerializeField]    private GameObject                      m_pRankingUnavailable;

    private RankingConfig                                       m_pRankingConfig;
	private List<RankingPlayer>									m_lCurrentRankingPlayers;
    private bool                                                m_bServerUp = false;

    //Animation/UI
    private Animator											m_pAnimator;
	/// <summary>
	/// True while the panel is open. Every "Click" trigger below is paired with a change to this
	/// flag, so the two must stay in step.
	/// </summary>
	public	bool												Touched { get; private set; }

	protected void Awake()
	{
		m_pAnimator = GetComponent<Animator>();
		LoadCurrentRankingPlayers();
	}

    private void Update()
    {   
        if( GameWebService.GetInstance() != null )
        {
            m_bServerUp = GameWebService.GetInstance().IsReady();
        }
        else
        {
            m_bServerUp = false;
        }

        if( m_bServerUp == false )
        {
		    // An open panel is closed once when the server goes down.
		    if (Touched)
            {
                m_pAnimator.SetTrigger("Click");
                Touched = false;    
            }

            if( m_pRankingUnavailable != null )
            {
				m_pRankingUnavailable.SetActive( true );
				// While the server is down, Clear runs every frame that the notice object exists.
				Clear();
            }
        }
        else
        {
            if( m_pRankingUnavailable != null)
            {
                m_pRankingUnavailable.SetActive( false );  
            }
        }
    }

	#region Setup
	public void SetupRanking(JsonObjectHelper pResult, RankingConfig _rankingConfig)
	{
		// A result without a "list" key throws instead of showing a partial ranking.
		if (!pResult.ContainsKey("list"))
		{
			throw new System.Exception("result is not in the right format");
		}

		// Parse players in order to show them in the small ranking
		List<PlayerData> lPlayers = new List<PlayerData>();
		// The local player goes in first, built for the result's mission id, or -1 when the key is
		// missing. Listed players follow. The final order comes from PlayerData's sort, not from
		// insertion order.
		PlayerData player1 = PlayerStatus.Instance.ToRankingPlayer(pResult.GetInt("mission_id", -1));
		lPlayers.Add(player1);

		foreach (Hashtable pRankingInfo in pResult.ToArray("list"))
		{
			PlayerData player = new PlayerData();
			player.PlayerFromJsonObject(new JsonObjectHelper((Hashtable) pRankingInfo["player"]));
			// The score is read as text and parsed, so a non-integer value throws here.
			player.SetScore(int.Parse((pRankingInfo["score"].ToString())));
						
			lPlayers.Add(player);
		}

		lPlayers.Sort();

		LoadRankingList(lPlayers, _rankingConfig);
	}

	private void LoadCurrentRankingPlayers()
	{
		// The child rows are looked up once and cached; rows added later are not picked up.
		if (m_lCurrentRankingPlayers == null)
		{
			RankingPlayer[] cString = GetComponentsInChildren<RankingPlayer>();
			m_lCurrentRankingPlayers = new List<RankingPlayer>(cString);
		}
	}
				
	public void LoadRankingList(List<PlayerData> lPlayers, RankingConfig _rankingConfig)
	{
		LoadCurrentRankingPlayers();

		// Example: 7 players and 5 rows fill rows 0–4 and drop the last two players. 3 players and
		// 5 rows fill rows 0–2, and the second loop clears rows 3 and 4.
		int nLoads = Mathf.Min(lPlayers.Count, m_lCurrentRankingPlayers.Count);

		for (int i = 0; i < nLoads; i++)
		{
			bool bIsFirst					= (i == 0);
			PlayerData pPlayer				= lPlayers[i];
			RankingPlayer pRankingPlayer	= m_lCurrentRankingPlayers[i];

			// Clearing first removes the previous player's avatar and tint, so a row without a
			// Facebook id shows the default portrait.
			pRankingPlayer.Clear(bIsFirst);
			if (pRankingPlayer.gameObject == null)
				continue;

			string sFacebookId = pPlayer.GetFacebookId();
			// Quote characters are removed from the id; if nothing remains, InitWithFacebookId
			// skips the picture request.
			sFacebookId = sFacebookId.Replace("\"", string.Empty);
			
			pRankingPlayer.InitWithFacebookId(pPlayer.GetId(), pPlayer.GetName(), pPlayer.GetScore().ToString(), sFacebookId, bIsFirst, (int)_rankingConfig.layer);
		}

		for (int i = nLoads; i < m_lCurrentRankingPlayers.Count; i++)
		{
			// bIsFirst is true here only when nLoads is zero, that is, when there are no players.
			bool bIsFirst = (i == 0);
			m_lCurrentRankingPlayers[i].Clear(bIsFirst);
		}
	}

	// Hecho público para se accedido por Conjuras. No usar en otro sitio.
	[System.Obsolete("SetupRanking(string data, RankingConfig _rankingConfig) is deprecated, please use SetupRanking(JsonObjectHelper pResult, RankingConfig _rankingConfig) instead.")]
	public void SetupRanking(string data, RankingConfig _rankingConfig)
	{
	}
	#endregion

	#region Input
	/// <summary>
	/// This function is where you must introduce the custom Mouse of Touch Logic
	/// </summary>
	protected virtual void OnMouseUpAsButton()
	{
		if( MayContinueInput() )
		{ 
			SoundManager.PlayBtnB();
			RankingTouched();
		}
	}

	/// <summary>
	/// Subclasses can override this to add conditions; the base version only blocks clicks over
	/// NGUI UI.
	/// </summary>
	protected virtual bool MayContinueInput()
	{
		return !UICamera.isOverUI;
	}

	protected void RankingTouched()
	{
		if( IsInputEnabled() && m_bServerUp == true )
		{
			m_pAnimator.SetTrigger("Click");
			Touched = !Touched;
		}
	}

	public void CloseRanking(GameObject callbackTarget = null, string callback = "")
	{
		StartCoroutine(CloseRankingCoroutine(callbackTarget, callback));
	}

	IEnumerator CloseRankingCoroutine(GameObject callbackTarget = null, string callback = "")
	{
		if (Touched)
		{
			m_pAnimator.SetTrigger("Click");
			Touched = false;
			// When the panel was open, the callback follows 0.1 s after the close trigger. When it
			// was already closed, the callback is sent without waiting.
			yield return new WaitForSeconds(0.1f);
		}
		
		if (callbackTarget != null && !string.IsNullOrEmpty(callback))
		{
			// SendMessage calls the named method on every component of callbackTarget.
			callbackTarget.SendMessage(callback);
		}
	}
	#endregion

	public void Clear()
	{
		LoadCurrentRankingPlayers();
		
		for (int i = 0; i < m_lCurrentRankingPlayers.Count; i++)
		{
			bool bIsFirst = (i == 0);
			m_lCurrentRankingPlayers[i].Clear(bIsFirst);
		}
	}

	#region Helpers
	public void EnableInput()
	{
		// These helpers, and mouse clicks on the panel, need a Collider on this GameObject.
		GetComponent<Collider>().enabled = true;
	}
	
	public void DisableInput()
	{
		GetComponent<Collider>().enabled = false;
	}
	
	public bool IsInputEnabled()
	{
		return GetComponent<Collider>().enabled;
	}
	#endregion
}
