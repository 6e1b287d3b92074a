/*
 * Fills one ranking row's name, position, score and avatar. All three setup methods follow the
 * same steps. Unless the row is the first, they write the name and position, and they always write
 * the score. The avatar then comes from one of three places: a copy of another RankingPlayer's
 * sprite, an image request to a URL, or a Facebook Graph picture call. The last two both end in
 * OnLoadImage, which builds a sprite from the texture it receives.
 */
using UnityEngine;
using System;

public class BookSingleRanking : MonoBehaviour
{
	[SerializeField] private tk2dTextMesh playerName;
	[SerializeField] private tk2dTextMesh score;
	[SerializeField] private tk2dTextMesh positionNumber;
	[SerializeField] private GameObject avatar;
	private string   name;
	private int      scoreNumber;
	private int      rankingPosition;

	/// <summary>
	/// When isFirst is true the name and position meshes keep their previous text. The avatar
	/// sprite is assigned from rankingPlayer's avatar renderer, so both rows show the same sprite
	/// object.
	/// </summary>
	public void Setup(RankingPlayer rankingPlayer, int position, bool isFirst)
	{
		if(!isFirst)
		{
			name = rankingPlayer.Name;
			playerName.text = name;

			rankingPosition = position;
			positionNumber.text = position.ToString();
		}
		
		scoreNumber = rankingPlayer.Score;
		score.text = scoreNumber.ToString();
		avatar.GetComponent<SpriteRenderer>().sprite = rankingPlayer.Avatar.GetComponent<SpriteRenderer>().sprite;
	}

	public void Setup(string _name, int _score, string imageURL, int position, bool isFirst)
	{
		if (!isFirst)
		{
			name            = _name;
			playerName.text = name;
			
			rankingPosition     = position;
			positionNumber.text = position.ToString();
		}

		scoreNumber = _score;
		score.text  = scoreNumber.ToString();

		// Quote characters are stripped first, so a value that arrives as a quoted null compares
		// equal to the plain text "null" and no request is sent.
		imageURL = imageURL.Replace("\"", string.Empty);
		if(!imageURL.Equals("null"))
		Singleton<Communicator>.Instance.SendImageRequest(imageURL, OnLoadImage);
	}

	public void SetupWithFacebookId(string _name, int _score, string facebookId, int position, bool isFirst)
	{
		if (!isFirst)
		{
			name            = _name;
			playerName.text = name;
			
			rankingPosition     = position;
			positionNumber.text = position.ToString();
		}
		
		scoreNumber = _score;
		score.text  = scoreNumber.ToString();

		// An empty or null id sends no request, and the avatar keeps whatever sprite it already
		// had.
		if (!string.IsNullOrEmpty(facebookId))
		{
			Facebook.Unity.FB.API(facebookId + "/picture", Facebook.Unity.HttpMethod.GET, APICallback);
		}
	}

	private void APICallback(Facebook.Unity.IGraphResult result)
	{
		OnLoadImage(result.Texture);
	}

	private void OnLoadImage(Texture2D img)
	{
		// A null texture is ignored, so a failed load leaves the current avatar in place.
		if (img != null)
		{
			// The sprite rect covers the full texture.
			Rect rect = new Rect(0, 0, 
				img.width, img.height);
			
			Vector2 pivot = new Vector2(0.5f, 0.5f);
			Sprite sprite = Sprite.Create(img, rect, pivot);
			avatar.GetComponent<SpriteRenderer>().sprite = sprite;
			
			// Only the x scale is forced to 275; y and z keep their current values.
			float scale = 275f;
			avatar.transform.localScale = new Vector3(scale, avatar.transform.localScale.y, avatar.transform.localScale.z);
		}
	}
}
