using UnityEngine;
using SimpleJSON;
using Pooks;
using Hive;

/// <summary>
/// A custom asset of a book (entry of its "CustomView" list in the books data). "BookOpened" is
/// the model shown when the book is open; "Extra" assets are placed in the game screen while one
/// of the book's chapters is played.
/// </summary>
public class BookCustomView
{
	public string m_sType;
	public string m_sAssetName;

	protected GameObject m_pInstance = null;

	public BookCustomView(JSONNode pData)
	{
		m_sType = pData["Type"].Value;
		m_sAssetName = pData["AssetName"].Value;
	}

	/// <summary>
	/// Places an "Extra" asset in the game screen, with the asset's own local position, rotation
	/// and scale. Other types, an asset already placed or an asset that does not load do nothing.
	/// </summary>
	public void Init()
	{
		if (m_sType != "Extra" || m_pInstance != null)
		{
			return;
		}

		GameObject pAsset = GameAssetBundles.LoadBook(m_sAssetName);
		GameObject pGameScreen = GameObject.Find(ScreensIds.GAME_SCREEN);
		if (pAsset != null && pGameScreen != null)
		{
			m_pInstance = (GameObject)Object.Instantiate(pAsset);
			Transform tInstance = m_pInstance.transform;
			tInstance.parent = pGameScreen.transform;
			tInstance.localPosition = pAsset.transform.localPosition;
			tInstance.localEulerAngles = pAsset.transform.localEulerAngles;
			tInstance.localScale = pAsset.transform.localScale;
		}
	}

	/// <summary>
	/// Removes what Init placed.
	/// </summary>
	public void Deinit()
	{
		if (m_pInstance != null)
		{
			Object.Destroy(m_pInstance);
			m_pInstance = null;
		}
	}
}
