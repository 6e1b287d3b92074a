/*
 * Shows one ranking entry: score, name, avatar, and tints for the frame, number and ribbon.
 * InitWithFacebookId fills these in and highlights the entry when its id matches the local
 * player's. It then fetches the Facebook picture through RenrenorDirect.Facebook, unless the same
 * picture path is already in a static cache shared by all instances. The callback turns the
 * texture into a sprite sized like the default portrait, shows it and caches it. Clear restores
 * the default portrait and white tints so the object can be reused.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RankingPlayer : MonoBehaviour
{
	[SerializeField]	private tk2dTextMesh		score;
	[SerializeField]	private tk2dTextMesh		name;
	[SerializeField]	private GameObject			avatar;

	/// <summary>
	/// Besides being the sprite Clear restores, this sets the on-screen size of downloaded
	/// pictures. OnLoadImage applies no sprite while it is null.
	/// </summary>
	[SerializeField]	private Sprite				m_pDefaultPortrait;
	
	[SerializeField]	private SpriteRenderer		m_pRankingNumber;

	[SerializeField]	private SpriteRenderer		m_pRibbonSpriteRenderer;

	[SerializeField]	private Color				m_pFrameColor		= Color.yellow;
	[SerializeField]	private Color				m_pRibbonColor		= Color.white;

	public SpriteRenderer RankingNumber { get { return m_pRankingNumber; } set { m_pRankingNumber = value; } }

	private Action<Texture2D, string> 							m_pApiCallback;
	private string												m_sURLPicture;
	
	private SpriteRenderer										m_pAvatarSpriteRenderer;
	private SpriteRenderer										m_pFrameSpriteRenderer;
	
	/// <summary>
	/// Shared by every instance and keyed by "&lt;facebookId&gt;/picture"; entries are added but
	/// never removed here.
	/// </summary>
	private static Dictionary<string, Sprite>					m_dFbIdCache = new Dictionary<string, Sprite>();

	public GameObject Avatar { get { return avatar; } }
	
	private void Awake()
	{
		m_pAvatarSpriteRenderer = avatar.GetComponent<SpriteRenderer>();
		m_pFrameSpriteRenderer	= GetComponent<SpriteRenderer>();

		// The score stays hidden until InitWithFacebookId parses a valid integer.
		score.gameObject.SetActive(false);
	}

	public void InitWithFacebookId(string sId, string name, string score, string facebookId, bool first, int layer)
	{
		if(this.score != null)
		{
			int nScoreParsed = 0;
			// Non-numeric text, such as an empty string, is replaced by a hidden "0". This keeps
			// the Score getter's int.Parse from meeting unparsable text.
			if (int.TryParse(score, out nScoreParsed))
			{
				this.score.text = score;
				this.score.gameObject.SetActive(true);
   			}
			else
			{
				this.score.text = "0";
				this.score.gameObject.SetActive(false);
			}
		}
				
		if (this.name != null)
			this.name.text = name;
				
		// The first entry keeps its tint. For later entries, the frame and number take
		// m_pFrameColor (yellow by default) and the ribbon takes m_pRibbonColor when the id equals
		// the local player's; otherwise all three turn white.
		if(!first)
		{
			if(sId == PlayerStatus.Instance.GetId())
			{
				m_pFrameSpriteRenderer	.color	= m_pFrameColor;
				m_pRankingNumber		.color	= m_pFrameColor;
				
				m_pRibbonSpriteRenderer	.color	= m_pRibbonColor;
			}
			else
			{
				m_pFrameSpriteRenderer	.color	= Color.white;
				m_pRankingNumber		.color	= Color.white;
				
				m_pRibbonSpriteRenderer	.color	= Color.white;
			}
		}
		
		if(!string.IsNullOrEmpty(facebookId))
		{
			m_sURLPicture = facebookId + "/picture";
			
			if (m_dFbIdCache.ContainsKey(m_sURLPicture))
			{
				// A cache hit applies the sprite at once, without an API call.
				OnLoadImage(m_dFbIdCache[m_sURLPicture]);
			}
			else
			{
				m_pApiCallback = APICallback;
				// Without a Facebook interface no request is made, and the avatar keeps the
				// portrait set by Clear.
				if (RenrenorDirect.Facebook != null)
				{
          			RenrenorDirect.Facebook.API(m_sURLPicture, Solmevio.Types.RenrenorFBApiMethod.GET, APICallback, null);
				}
			}
		}
	}
	
	private void APICallback(Texture2D pTexture, string sError)
	{
		// A null texture or any error text leaves the avatar unchanged and adds nothing to the
		// cache.
		if (pTexture != null && string.IsNullOrEmpty(sError))
		{
			Sprite pRet = TexToSprite(pTexture);
			
			OnLoadImage(pRet);

			// Two rows can request the same picture before either answers. The check stops the
			// second answer from making Dictionary.Add throw on a duplicate key.
			if (!m_dFbIdCache.ContainsKey(m_sURLPicture))
			{
				m_dFbIdCache.Add(m_sURLPicture, pRet);
			}
		}
	}

	private void OnLoadImage(Sprite sprite)
	{
		if (sprite != null && m_pDefaultPortrait != null && avatar != null)
		{
			m_pAvatarSpriteRenderer.sprite = sprite;
		}
	}
	
	private Sprite TexToSprite(Texture2D tex)
	{
		Rect rect		= new Rect(0, 0, tex.width, tex.height);
		Vector2 pivot	= new Vector2(0.5f, 0.5f);

		// Pixels-per-unit is chosen so the picture shows at the default portrait's size; e.g. a
		// 200 px texture over a 100 px portrait gives twice the portrait's pixels-per-unit.
		float fRatio	= tex.width * m_pDefaultPortrait.pixelsPerUnit / m_pDefaultPortrait.rect.width;
		
		return Sprite.Create(tex, rect, pivot, fRatio);
	}

	/// <summary>
	/// Only the world z changes; x and y are kept.
	/// </summary>
	public void AdjustAvatarZPosition(float zPosition)
	{
		avatar.transform.position = new Vector3(avatar.transform.position.x, avatar.transform.position.y, zPosition);
	}

	public void Clear(bool bFirst)
	{
		if ( score != null)
		{
			score.text = "0";
			score.gameObject.SetActive(false);
		}

		if (name != null)
			name.text = string.Empty;

		if (avatar != null)
		{
			SpriteRenderer spriteRenderer = avatar.GetComponent<SpriteRenderer>();
			
			if (spriteRenderer != null)
				spriteRenderer.sprite = m_pDefaultPortrait;
		}

		// As in InitWithFacebookId, the top entry's tints are left alone.
		if (!bFirst)
		{
			m_pRibbonSpriteRenderer	.color	= Color.white;
			
			m_pFrameSpriteRenderer	.color	= Color.white;
			
			if (m_pRankingNumber != null)
				m_pRankingNumber	.color	= Color.white;
		}
	}
	
	public void HideScore()
	{
		if (score != null)
			score.gameObject.SetActive(false);
	}
	
	public void ShowScore()
	{
		if (score != null)
			score.gameObject.SetActive(true);
	}
	
	public String Name
	{
		get
		{
			if (name != null)
				return name.text;
			return String.Empty;
		}
	}
	
	public int Score
	{
		get
		{
			// int.Parse throws on non-integer text. The code here only ever writes a successfully
			// parsed score or "0".
			if (score != null)
				return int.Parse(score.text);
			
			return 0;
		}
	}
}
