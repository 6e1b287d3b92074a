using UnityEngine;
using Solmevio.Patterns;

/// <summary> Definir desde una escena aquellos singletons necesarios para correr el oktservice </summary>
public class ServiceManager : MonoBehaviour
{
	/// <summary> RenrenorKochava Manager apunta directamente al prefab para desactivarlo en el caso de que no lo vayamos a usar </summary>
	[SerializeField]
	private RenrenorKochava m_pRenrenorKochava;

	private void Start()
	{
		// The Facebook implementation and analytics system have to be in place before player data
		// starts, because Init may already fire events that rely on them.
		RenrenorDirect.Facebook.SetFBImplementation(new RenrenorFacebookUnity());
		RenrenorDirect.AnalyticsManager.AddAnalyticSystem(new PooksGameAnalyticsImplementation());

		PlayerDataManager.GetInstance().Init();
		GameWebService.GetInstance().SetSegment(Pooks.GameSegmentSystem.GetInstance().GetCachedSegements());
	}
}
