/*
 * Collects ad and banner services from components on its own GameObject and its children, keeps
 * them sorted by Priority, and routes show, preload and availability requests to the first
 * suitable service. Initialize must run first: it stores the AdSystemConfig whose AdEvents
 * dictionary maps event names to AdEvent rules. Until then, most public methods return false or
 * report UNAVAILABLE. CanShowEvent gates requests by the event's cooldowns, request limit and
 * player tags. A successful show stamps the event's displayed time from the service's callback,
 * and callers learn outcomes through return values and optional callbacks.
 */
using System;
using System.Collections.Generic;
using Solmevio.AdSystem.Config;
using System.Linq;
using UnityEngine;

namespace Solmevio.AdSystem
{
	public class RenrenorAdSystem : MonoBehaviour
	{
		/// <summary>
		/// Holds the ad services in ascending Priority order after each UpdateExistingServices, so
		/// index 0 is tried first by ShowAd and by the availability checks.
		/// </summary>
		protected List<IRenrenorAdvertisement>       m_lAdSystems; 
		protected List<IRenrenorBanner>              m_lBannerSystems;
		protected AdSystemConfig                m_pConfiguration;	
		public    bool                          IsInitialized { get; set; }		
		/// <summary>
		/// Reads the configured rate once Initialize has stored a configuration; before that it
		/// returns the fixed fallback of 30.
		/// </summary>
		public    float                         AdConversionRate 
		{
			get
			{
				if(m_pConfiguration != null)
					return m_pConfiguration.AdConversionRate;
					
				return 30.0f;
			}
		}

		private static string DEBUG_TITLE = "[RenrenorAdSystem]: ";

		/// <summary>
		/// Only the first successful call has any effect; a repeat call or a null configuration
		/// logs and returns without touching state. The service lists are created here, so
		/// UpdateExistingServices and every dispatch method depend on this having run.
		/// </summary>
		public void Initialize(AdSystemConfig pConfiguration)
		{
			if(IsInitialized)
			{
				Debug.Log(DEBUG_TITLE + "Already Initialized the RenrenorAdSystem. If you want to reinitialize the implementations see RenrenorAdSystem::InitializeImplementations.");
				return;
			}

			if(pConfiguration == null)
			{
				Debug.Log(DEBUG_TITLE + "AdSystemConfig cannot be null!");
				return;
			}
		
			m_lAdSystems = new List<IRenrenorAdvertisement>();
			m_lBannerSystems = new List<IRenrenorBanner>();

			m_pConfiguration = pConfiguration;
			// Initialized must stay false until services are collected, because
			// ValidateRenrenorAdSystem treats an initialized system with no services as unusable.
			UpdateExistingServices (true);
			IsInitialized = true;
		}


		/// <summary>
		/// Reruns InitializeAd and InitializeBanner on every collected service with the stored
		/// configuration, without rescanning children; UpdateExistingServices is what picks up
		/// newly added components.
		/// </summary>
		public void ReinitializeImplementations()
		{
			if (!IsInitialized) 
			{
				Debug.Log(DEBUG_TITLE + "Trying to reinitialize the implementations without initializing the RenrenorAdSystem.");		
				return;
			}

			if (m_lAdSystems != null) 
			{
				foreach (var renrenorAd in m_lAdSystems)
					renrenorAd.InitializeAd(m_pConfiguration);
			}

			if (m_lBannerSystems != null) 
			{
				foreach (var renrenorAd in m_lBannerSystems)
					renrenorAd.InitializeBanner(m_pConfiguration);
			}
		}
			
		/// <summary>
		/// Comparison for List.Sort: a negative result puts the lower Priority first. Priorities 1
		/// and 5 give -4, so the priority-1 service is tried before the priority-5 one.
		/// </summary>
		protected int IRenrenorAdvertisementComparer(IRenrenorAdvertisement pFirst, IRenrenorAdvertisement pSecond)
		{
			return (pFirst.Priority - pSecond.Priority);
		}
		
		protected int IRenrenorBannerComparer(IRenrenorBanner pFirst, IRenrenorBanner pSecond)
		{
			return (pFirst.Priority - pSecond.Priority);
		}
		
		/// <summary>
		/// Scans this object and its active children for service components. With bShouldReplace
		/// false, services already listed are skipped and keep their state, and only newcomers are
		/// initialized. With true, the lists are emptied first, so every service found is
		/// initialized again. The lists must already exist, which Initialize ensures.
		/// </summary>
		public void UpdateExistingServices(bool bShouldReplace)
		{
			if(bShouldReplace)
			{
				m_lAdSystems.Clear();
				m_lBannerSystems.Clear ();
			}
			
			// GetComponentsInChildren(Type) returns a Component array; ConvertToArray copies it
			// into an interface-typed array.
			IRenrenorAdvertisement[] aRenrenorAds = ConvertToArray<IRenrenorAdvertisement>(GetComponentsInChildren(typeof(IRenrenorAdvertisement)));
			
			if(aRenrenorAds != null)
			{			 
				foreach(var renrenorAd in aRenrenorAds)
				{
					if(m_lAdSystems.Contains(renrenorAd))
						continue;
					
					m_lAdSystems.Add(renrenorAd);
					renrenorAd.InitializeAd(m_pConfiguration);
				}
				
				// Sorting again after each scan keeps the priority order when new services are
				// appended to an existing list.
				m_lAdSystems.Sort(IRenrenorAdvertisementComparer);
			}

			IRenrenorBanner[] aRenrenorBanners = ConvertToArray<IRenrenorBanner>(GetComponentsInChildren(typeof(IRenrenorBanner)));

			if (aRenrenorBanners != null) 
			{
				foreach (var renrenorAd in aRenrenorBanners) 
				{
					if (m_lBannerSystems.Contains(renrenorAd))
						continue;
					
					m_lBannerSystems.Add(renrenorAd);
					renrenorAd.InitializeBanner(m_pConfiguration);               
				}
				
				m_lBannerSystems.Sort(IRenrenorBannerComparer);
			}
		}
		
		/// <summary>
		/// True if any initialized service reports availability for the named event; an unmapped
		/// name or an invalid system gives false.
		/// </summary>
		public bool AreAdsAvailable(string sAdEventName = "Interstitial")
		{
			if(!ValidateRenrenorAdSystem())
				return false;
			
			AdEvent pEvent;
			if(m_lAdSystems != null && m_pConfiguration.AdEvents.TryGetValue(sAdEventName, out pEvent))
			{				
				for(int i = 0; i < m_lAdSystems.Count; i++)
				{										
					var pRenrenorAd = m_lAdSystems[i];					
					if(pRenrenorAd.IsAdInitialized() && pRenrenorAd.AreAdsAvailable(pEvent))
						return true;
				}
			}
		
			return false;
		}

		/// <summary>
		/// Runs the same first-match scan as AreAdsAvailable over the banner services, checked by
		/// default against the event named Banner.
		/// </summary>
		public bool AreBannersAvailable(string sAdEventName = "Banner")
		{
			if(!ValidateRenrenorAdSystem())
				return false;
			
			AdEvent pEvent;
			if(m_lBannerSystems != null && m_pConfiguration.AdEvents.TryGetValue(sAdEventName, out pEvent))
			{				
				for(int i = 0; i < m_lBannerSystems.Count; i++)
				{										
					var pRenrenorAd = m_lBannerSystems[i];					
					if(pRenrenorAd.IsBannerInitialized() && pRenrenorAd.AreBannersAvailable(pEvent))
						return true;
				}
			}
			
			return false;
		}
			
		/// <summary>
		/// Passes only when the event is mapped, is outside both its startup cooldown and its
		/// normal cooldown, and is under its request limit; no service is consulted.
		/// </summary>
		public bool CanShowEvent(string sAdEventName)
		{
			if(!ValidateRenrenorAdSystem())
				return false;
			
		    AdEvent pEvent;
			if(!m_pConfiguration.AdEvents.TryGetValue(sAdEventName, out pEvent))
			{
				Debug.Log(DEBUG_TITLE + "Trying to show ad without a mapped AdEvent.");	
				return false;
			}
			
			return !pEvent.IsInStartupAdCooldown() && !pEvent.IsInAdCooldown() && !pEvent.ExceededAdRequestLimit();
		}
		
		/// <summary>
		/// Adds a tag filter: an event with no PlayerTags accepts anyone, and otherwise at least
		/// one caller tag must match. Event tags {"vip"} with caller tags "new","vip" pass, while
		/// "new" alone fails.
		/// </summary>
		public bool CanShowEvent(string sAdEventName, params string[] lPlayerTags)
		{
			if(CanShowEvent(sAdEventName))
			{
				// Indexing cannot miss here, because the first overload already confirmed the key
				// exists.
				AdEvent pEvent = m_pConfiguration.AdEvents[sAdEventName];
				
				if(pEvent.PlayerTags.Length > 0)
				{
					return lPlayerTags.Any(s => pEvent.PlayerTags.Contains(s));	
				}
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Refuses while any service is playing an ad. Otherwise the first service in priority
		/// order that reports availability is asked to show, and the method returns true at once;
		/// the final result arrives later through OnAdFinished. Cooldowns and request limits are
		/// not checked here, unlike in CanShowEvent.
		/// </summary>
		public bool ShowAd(string sAdEventName = "Interstitial", Action<AdResult> OnAdFinished = null)
		{
			if(IsPlayingAd())
			{
				if(OnAdFinished != null)
					OnAdFinished(AdResult.UNAVAILABLE);
				
				return false;
			}
			AdEvent pEvent;
			if(!m_pConfiguration.AdEvents.TryGetValue(sAdEventName, out pEvent))
			{
				Debug.LogWarning(DEBUG_TITLE + "Trying to show ad without a mapped AdEvent. AdEvent used [ " + sAdEventName + " ]");	
				
				if(OnAdFinished != null)
					OnAdFinished(AdResult.UNAVAILABLE);
				
				return false;
			}
			
			for(int i = 0; i < m_lAdSystems.Count; i++)
			{				
				var pRenrenorAd = m_lAdSystems[i];
				
				if(pRenrenorAd.AreAdsAvailable(pEvent))
				{
					// Game audio is muted for the ad and restored to the cached level in the
					// service's callback; a volume of 0.8 becomes 0 and returns to 0.8 when the ad
					// reports any result.
					float fVolumeCache = UnityEngine.AudioListener.volume;
					
					AudioListener.volume = 0;
					
					pRenrenorAd.ShowAd(pEvent, (AdResult eAdResult) =>
					{
						// Only FINISHED or ABORTED results stamp the event's displayed time;
						// UNAVAILABLE leaves it unchanged.
						if(eAdResult != AdResult.UNAVAILABLE)
						{
							Debug.Log(DEBUG_TITLE + "Showed ad from service [" + pRenrenorAd.GetType().ToString() +"]");
							pEvent.UpdateAdsDisplayedTime();
						}
						
						if(OnAdFinished != null)
							OnAdFinished(eAdResult);
						
						UnityEngine.AudioListener.volume = fVolumeCache;
					});					
					return true;
				}
			}
			
			if(OnAdFinished != null)
				OnAdFinished(AdResult.UNAVAILABLE);
			
			return false;
		}
		
		/// <summary>
		/// Shows the ad only when the event carries a Reward, and hands the same RewardInfo back
		/// with whatever result ShowAd reports. A non-rewardable or unmapped event reports
		/// UNAVAILABLE with null.
		/// </summary>
		public bool ShowRewardAd(string sAdEventName, Action<AdResult, RewardInfo> OnRewardAdFinished)
		{
            RewardInfo pRewardInfo;
            if( IsEventRewardable( sAdEventName, out pRewardInfo ) )
				return ShowAd(sAdEventName, (AdResult eAdResult) => 
				{ 					
			    	if(OnRewardAdFinished != null)
						OnRewardAdFinished(eAdResult, pRewardInfo);
				} );

			if( OnRewardAdFinished != null )
				OnRewardAdFinished( AdResult.UNAVAILABLE, null );

			return false;
		}

		/// <summary>
		/// Unlike ShowAd, this does not stop at the first service. Every initialized, idle service
		/// is either asked to preload or, if it already has an ad, reported as available, so
		/// OnAdAvailabilityResponse may be invoked once per service or not at all.
		/// </summary>
		public void PreloadAd(string sAdEventName = "Interstitial", System.Action<bool, string> OnAdAvailabilityResponse = null)
		{
			if(!CanShowEvent(sAdEventName))
			{
				Debug.Log(DEBUG_TITLE + "Ad event cannot be shown!");
				
				if(OnAdAvailabilityResponse != null)
					OnAdAvailabilityResponse(false, "Unavailable");
				
				return;
			}
			
			AdEvent pEvent;
			if(!m_pConfiguration.AdEvents.TryGetValue(sAdEventName, out pEvent))
			{
				Debug.LogWarning(DEBUG_TITLE + "Trying to show ad without a mapped AdEvent. AdEvent used [ " + sAdEventName + " ]");	
				
				if(OnAdAvailabilityResponse != null)
					OnAdAvailabilityResponse(false, "Unavailable");
				
				return;
			}
			
			for(int i = 0; i < m_lAdSystems.Count; i++)
			{				
				var pRenrenorAd = m_lAdSystems[i];
				var sServiceName = pRenrenorAd.GetType().ToString();
				
				if(!pRenrenorAd.IsAdInitialized() || pRenrenorAd.IsPreloadingAd() || pRenrenorAd.IsPlayingAd())
					continue;
				
				if(!pRenrenorAd.AreAdsAvailable(pEvent))
				{
					try
					{
						pRenrenorAd.PreloadAd(pEvent, (bool available, string error) =>
						{
							if(!string.IsNullOrEmpty(error))
							{
								Debug.Log(DEBUG_TITLE + "The service [" + sServiceName + "] had error [" + error.ToString() +"]");
							}
							
							if(OnAdAvailabilityResponse != null)
								OnAdAvailabilityResponse(available, error);
						});
					}
					catch(NotSupportedException e)
					{
						// A service that throws NotSupportedException is logged and skipped: the
						// callback is not invoked for it, and the loop continues with the next
						// service.
						Debug.Log(DEBUG_TITLE + "The service [" + sServiceName + "] you are using doesn't support ad preloading and had the following message: " + e.Message);
					}				
				}
				else
				{
					if(OnAdAvailabilityResponse != null)
						OnAdAvailabilityResponse(true, string.Empty);
				}
			}
		}

		/// <summary>
		/// Mirrors PreloadAd for banner services, with the same per-service callbacks and the same
		/// NotSupportedException handling.
		/// </summary>
		public void PreloadBanner(string sAdEventName = "Banner", System.Action<bool, string> dOnBannerAvailability = null)
		{
			if(!CanShowEvent(sAdEventName))
			{
				Debug.Log(DEBUG_TITLE + "Ad event cannot be shown!");
				
				if(dOnBannerAvailability != null)
					dOnBannerAvailability(false, "Unavailable");
				
				return;
			}
			
			AdEvent pEvent;
			if(!m_pConfiguration.AdEvents.TryGetValue(sAdEventName, out pEvent))
			{
				if(dOnBannerAvailability != null)
					dOnBannerAvailability(false, "Unavailable");

				return;
			}
			
			for(int i = 0; i < m_lBannerSystems.Count; i++)
			{				
				var pRenrenorBanner = m_lBannerSystems[i];
				var sServiceName = pRenrenorBanner.GetType().ToString();
				
				if(!pRenrenorBanner.IsBannerInitialized() || pRenrenorBanner.IsPreloadingBanner() || pRenrenorBanner.IsPlayingBanner())
					continue;
				
				if(!pRenrenorBanner.AreBannersAvailable(pEvent))
				{
					try
					{
						pRenrenorBanner.PreloadBanner(pEvent, (bool available, string error) =>
						{							
							if(!string.IsNullOrEmpty(error))
							{
								Debug.Log(DEBUG_TITLE + "The service [" + sServiceName + "] had error [" + error.ToString() +"]");
							}							
							
							if(dOnBannerAvailability != null)
								dOnBannerAvailability(available, error);
						});
					}
					catch(NotSupportedException e)
					{
						Debug.Log(DEBUG_TITLE + "The service [" + sServiceName + "] you are using doesn't support banner preloading and had the following message: " + e.Message);
					}				
				}
				else
				{
					if(dOnBannerAvailability != null)
						dOnBannerAvailability(true, string.Empty);
				}
			}
		}
		
		/// <summary>
		/// Refuses while an ad is playing or a banner is already showing, so a second banner is not
		/// requested on top of one. As in ShowAd, the first available banner service in priority
		/// order is used, and true only means the request was handed over; the shown flag arrives
		/// later through dOnBannerShown.
		/// </summary>
		public bool ShowBanner(string sAdEventName = "Banner", Action<bool> dOnBannerShown = null)
		{
			if(!CanShowEvent(sAdEventName) || IsPlayingAd() || IsShowingBanner())
			{
				if(dOnBannerShown != null)
					dOnBannerShown(false);
				
				return false;
			}
			
			AdEvent pEvent;
			if(!m_pConfiguration.AdEvents.TryGetValue(sAdEventName, out pEvent))
			{
				if(dOnBannerShown != null)
					dOnBannerShown(false);

				return false;
			}
			
			for(int i = 0; i < m_lBannerSystems.Count; i++)
			{				
				var pRenrenorBanner = m_lBannerSystems[i];
				
				if(pRenrenorBanner.AreBannersAvailable(pEvent))
				{
					pRenrenorBanner.ShowBanner(pEvent, (bool bShown) =>
					{
						if(bShown)
						{
							Debug.Log(DEBUG_TITLE + "Showed banner from service [" + pRenrenorBanner.GetType().ToString() +"]");
							// Only a banner that the service reports as shown stamps the event's
							// displayed time.
							pEvent.UpdateAdsDisplayedTime();
						}
						
						if(dOnBannerShown != null)
							dOnBannerShown(bShown);
					});
					
					return true;
				}
			}
			
			if(dOnBannerShown != null)
				dOnBannerShown(false);
			
			return false;
		}
		
		/// <summary>
		/// Hides only the first service found playing a banner and returns true; false means
		/// nothing was showing or the system is invalid.
		/// </summary>
		public bool HideBanner()
		{
			if(!ValidateRenrenorAdSystem())
				return false;
			
			if(m_lBannerSystems != null)
			{
				for(int i = 0; i < m_lBannerSystems.Count; i++)
				{										
					var pRenrenorBanner = m_lBannerSystems[i];
					if(pRenrenorBanner.IsPlayingBanner())
					{
						pRenrenorBanner.HideBanner();
						return true;
					}
				}
			}
			
			return false;
		}
		
		public bool IsShowingBanner()
		{
			if(!ValidateRenrenorAdSystem())
				return false;
			
			if(m_lBannerSystems != null)
			{			
				for(int i = 0; i < m_lBannerSystems.Count; i++)
				{										
					var pRenrenorBanner = m_lBannerSystems[i];					
					if(pRenrenorBanner.IsPlayingBanner())
						return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Allocates a T array of the list's size and fills it with CopyTo; each element must be
		/// assignable to T, which holds here because the components were fetched by that same type.
		/// </summary>
		protected static T[] ConvertToArray<T>(System.Collections.IList list)
		{
			var array = new T[list.Count];
			list.CopyTo(array, 0);
			return array;
		}

		/// <summary>
		/// Returns the event's Segments, or null when the system is invalid or the name is
		/// unmapped.
		/// </summary>
		public string[] GetSegmentsFromEvent(string sAdEventName)
		{
			AdEvent pEvent;
            if( ValidateRenrenorAdSystem() && m_pConfiguration.AdEvents.TryGetValue( sAdEventName, out pEvent ) )
			    return pEvent.Segments;
			
			return null;
		}

		/// <summary>
		/// True only when the event is mapped and its Reward is non-null; pRewardInfo is null in
		/// every other case.
		/// </summary>
		public bool IsEventRewardable( string sAdEventName, out RewardInfo pRewardInfo )
		{
            pRewardInfo = null;
            AdEvent pEvent;
            // Checks IsInitialized directly rather than through ValidateRenrenorAdSystem, so reward
            // lookup works even with no ad services and logs no warning.
            if( IsInitialized && m_pConfiguration.AdEvents.TryGetValue( sAdEventName, out pEvent ) )
                pRewardInfo = pEvent.Reward;
            return pRewardInfo != null;
		}
		
		/// <summary>
		/// Only the ad-service list is checked, so a setup with banner services but no ad services
		/// fails here, and the banner methods that call this also return false.
		/// </summary>
		public bool ValidateRenrenorAdSystem()
		{
			if(!IsInitialized)
			{			
				Debug.LogWarning(DEBUG_TITLE + "Trying to show ad without initializing the RenrenorAdSystem.");		
				return false;
			}
			
			if(m_lAdSystems == null || m_lAdSystems.Count == 0)
			{			
				Debug.LogWarning(DEBUG_TITLE + "Trying to show ad without any Services.");		
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// False when the system is invalid; otherwise true if any non-null ad service reports that
		/// it is playing.
		/// </summary>
		private bool IsPlayingAd()
		{
			if(ValidateRenrenorAdSystem())
			{				
				for(int i = 0; i < m_lAdSystems.Count; i++)
				{
					if(m_lAdSystems[i] != null && m_lAdSystems[i].IsPlayingAd())
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// This class itself only ever produces UNAVAILABLE, for every refusal; other values reach
		/// callers from the services' ShowAd callbacks.
		/// </summary>
		public enum AdResult
		{
			FINISHED,
			ABORTED,
			UNAVAILABLE
		};
	}
}
