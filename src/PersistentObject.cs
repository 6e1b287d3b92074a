/*
 * Keeps this object alive across scene loads. On each enable, it sets the BGM and SFX audio
 * category volumes to 0 when the player's stored status is 0, otherwise to 100.
 */
using UnityEngine;

public class PersistentObject : MonoBehaviour 
{
	void OnEnable()
	{
		DontDestroyOnLoad(this.transform.gameObject);

		if(PlayerStatus.Instance.GetBGMStatus() == 0)
		{
			AudioController.GetCategory("BGM").Volume = 0;
		}
		else
		{
			AudioController.GetCategory("BGM").Volume = 100;
		}

		if(PlayerStatus.Instance.GetSFXStatus() == 0)
		{
			AudioController.GetCategory("SFX").Volume = 0;
		}
		else
		{
			AudioController.GetCategory("SFX").Volume = 100;
		}
	}
}
