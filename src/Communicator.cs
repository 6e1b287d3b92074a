using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads pictures (player avatars) for the screens.
/// </summary>
public class Communicator : Singleton<Communicator>
{
	/// <summary>
	/// Downloads the image at sUrl and hands it to delOnLoaded; a failed download hands null.
	/// </summary>
	public void SendImageRequest(string sUrl, Action<Texture2D> delOnLoaded)
	{
		StartCoroutine(_SendImageRequest(sUrl, delOnLoaded));
	}

	private IEnumerator _SendImageRequest(string sUrl, Action<Texture2D> delOnLoaded)
	{
		WWW pRequest = new WWW(sUrl);
		yield return pRequest;

		Texture2D pTexture = null;
		if (string.IsNullOrEmpty(pRequest.error))
		{
			pTexture = pRequest.texture;
		}
		else
		{
			Debug.LogWarning("Communicator: image request failed: " + sUrl + " " + pRequest.error);
		}

		if (delOnLoaded != null)
		{
			delOnLoaded(pTexture);
		}
	}
}
