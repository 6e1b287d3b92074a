/*
 * Turns an XML string with an AdSystemConfig root into three properties: a required conversion
 * rate, network configs keyed by element name, and ad events keyed by event name. The constructor
 * does all the work in one pass. It reads the rate first and throws if the rate is missing or
 * unparseable. It then walks the networks element and then every AdEvent element. Events without a
 * name or zone are logged and skipped, and optional numbers that fail to parse leave the AdEvent's
 * own values untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

namespace Solmevio.AdSystem.Config
{
	public class AdSystemConfig
	{
		/// <summary>
		/// MaxAdsPerDay and AdCooldown are looked up inside each AdEvent element, while the other
		/// keys are looked up under the root.
		/// </summary>
		public const string XML_KEY_MAX_ADS_PER_DAY = "MaxAdsPerDay";
		public const string XML_KEY_AD_COOLDOWN = "AdCooldown";
		public const string XML_KEY_AD_CONVERSION_RATE = "AdConversionRate";
		public const string XML_KEY_AD_EVENT = "AdEvent";
		public const string XML_KEY_IMPLEMENTATION_NETWORKS = "AdNetworks";

		public float AdConversionRate
		{
			get;
			set;
		}

		public Dictionary<string, AdEvent> AdEvents
		{
			get;
			set;
		}

		public Dictionary<string, AdNetworkConfig> AdNetworks
		{
			get;
			set;
		}

		public AdSystemConfig(string sXml)
		{
			// If the root element is not named AdSystemConfig, xDoc is null and the next lookup
			// throws NullReferenceException.
			XElement xDoc = XDocument.Parse(sXml).Element("AdSystemConfig");
			// Read the AdConversionRate property.
			XElement xElemConversionRate = xDoc.Element(XML_KEY_AD_CONVERSION_RATE);
			if (xElemConversionRate != null)
			{
				string sConversionRate = xElemConversionRate.Value;
				float fConversionRate = -1;
				// Parsing uses the invariant culture, so the XML must use a dot as the decimal
				// separator.
				if (float.TryParse (sConversionRate, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fConversionRate)) {
					AdConversionRate = fConversionRate;
				}
				else {
					throw new ArgumentException ("[AdSystemConfig] Failed to read the AdConversionRate property.");
				}
			}
			else {
				throw new ArgumentException ("[AdSystemConfig] AdConversionRate property not defined in the AdSystemConfig.xml file.");
			}
			// Read the Networks property, which is a dictionary of AdNetwork objects.
			Dictionary<string, AdNetworkConfig> adNetworks = new Dictionary<string, AdNetworkConfig>();
			// A missing AdNetworks element makes the following line throw, so this element is
			// effectively required.
			XElement xElemNetworks = xDoc.Element(XML_KEY_IMPLEMENTATION_NETWORKS);
			IEnumerator<XElement> enumNetworksElems = xElemNetworks.Elements().GetEnumerator();
			while(enumNetworksElems.MoveNext())
			{
				XElement xElemNetwork = enumNetworksElems.Current;
				// The match is case-sensitive and partial, so a child named "FooNetwork" is kept
				// and one named "Settings" is skipped.
				if (!xElemNetwork.Name.ToString().Contains("Network"))
					continue;

				//The network should have a list of Zones, we need to retrieve that list
				IEnumerator<XElement> enumNetworkInfoEnumerator = xElemNetwork.Elements().GetEnumerator();
				IEnumerator<XElement> enumNetworkZonesEnumerator = null;
				// Only the first child named exactly AndroidZones supplies zones, and any later
				// one is ignored.
				while (enumNetworkInfoEnumerator.MoveNext())
				{
					XElement xElemNetworkInfo = enumNetworkInfoEnumerator.Current;
					if (xElemNetworkInfo.Name.ToString() == "AndroidZones")
					{
						enumNetworkZonesEnumerator = xElemNetworkInfo.Elements().GetEnumerator();
						break;
					}
				}

				// int.MaxValue applies only when Priority is absent; a present but unparseable
				// value such as "high" makes TryParse write 0 instead.
				int iPriority = int.MaxValue;
				var xElemPriority = xElemNetwork.Element("Priority");
				if(xElemPriority != null)
				{
					int.TryParse(xElemPriority.Value, out iPriority);
				}
				AdNetworkConfig adNetwork = new AdNetworkConfig(iPriority, xElemNetwork);
				if(enumNetworkZonesEnumerator != null)
				{
					//pass zone information to the config
					while(enumNetworkZonesEnumerator.MoveNext())
					{
						XElement xElemZone = enumNetworkZonesEnumerator.Current;
						// Zone children whose full name string contains "#com" are skipped. Each
						// remaining child adds its element name as the key and its trimmed text as
						// the value.
						if (xElemZone.Name.ToString().Contains("#com"))
							continue;

						adNetwork.AddZone(xElemZone.Name.ToString(),xElemZone.Value.Trim());
					}
				}

				//pass info to the ad config
				string sNetworkId = xElemNetwork.Name.ToString();
				// Add throws ArgumentException when two network elements share a name, which
				// aborts the whole constructor.
				adNetworks.Add (sNetworkId, adNetwork);
			}
			AdNetworks = adNetworks;

			// Read the AdEvents property, which is a dictionary of AdEvent objects.
			Dictionary<string, AdEvent> adEvents = new Dictionary<string, AdEvent>();
			// Only AdEvent elements directly under the root are read, and having none yields an
			// empty dictionary.
			IEnumerator<XElement> xElemEventsEnum = xDoc.Elements(XML_KEY_AD_EVENT).GetEnumerator();
			while(xElemEventsEnum.MoveNext()) {
				XElement xElemAdEvent = xElemEventsEnum.Current;
				// Read the AdEventName property.
				XElement xElemEventName = xElemAdEvent.Element("EventName");
				if(xElemEventName == null) {
					Debug.LogWarning("[AdSystemConfig] Failed to read the EventName property in one AdEvent.");
					continue;
				}
				// Read the ZoneName property.
				XElement xElemVisibleZoneName = xElemAdEvent.Element("ZoneName");
				if(xElemVisibleZoneName == null) {
					Debug.LogWarning("[AdSystemConfig] Failed to read the ZoneName property in one AdEvent.");
					continue;
				}

				// Name and zone are passed as raw element text without trimming, and that same
				// name becomes the dictionary key.
				AdEvent adEventConfig = new AdEvent(xElemEventName.Value, xElemVisibleZoneName.Value);

				// Read the RewardInfo property.
				XElement xElemRewardInfo = xElemAdEvent.Element("RewardInfo");
				if(xElemRewardInfo != null) {
					// A missing RewardName or RewardValue throws NullReferenceException, and a
					// non-integer value throws FormatException. Both are caught here, Reward stays
					// unset, and the event is still added.
					try {
						RewardInfo rewardInfo = new RewardInfo();
						XElement xElemRewardName = xElemRewardInfo.Element("RewardName");
						rewardInfo.Name = xElemRewardName.Value;
						XElement xElemRewardValue = xElemRewardInfo.Element("RewardValue");
						rewardInfo.Value = int.Parse(xElemRewardValue.Value);
						adEventConfig.Reward = rewardInfo;
					}catch(Exception exception) {
						Debug.LogWarning("[AdSystemConfig] Failed to read the RewardInfo property in one AdEvent. Exception occurred: " + exception.Message);
					}
				}

				//Read the player category tags
				XElement xElemPlayerTags = xElemAdEvent.Element("PlayerTags");
				if(xElemPlayerTags != null) {
					// Spaces and commas both separate tags, and empty pieces are dropped, so "a,
					// b,,c" gives ["a","b","c"].
					adEventConfig.PlayerTags = xElemPlayerTags.Value.Split(new[] { ' ', ',' } , StringSplitOptions.RemoveEmptyEntries);
				}

				//Read the segmentation category tags
				XElement xElemSegments = xElemAdEvent.Element("Segments");
				if(xElemSegments != null)
				{
					adEventConfig.Segments = xElemSegments.Value.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
				}

				// Read AdEventName's maxAdsPerDay property.
				XElement xElemMaxAdsPerDay = xElemAdEvent.Element(XML_KEY_MAX_ADS_PER_DAY);
				if(xElemMaxAdsPerDay != null) {
					int iMaxAdsPerDay = 0;
					// This parse uses the current culture, unlike the cooldowns, and an invalid
					// value leaves MaxAdsPerDay as the AdEvent had it.
					if(int.TryParse(xElemMaxAdsPerDay.Value, out iMaxAdsPerDay)) {
						adEventConfig.MaxAdsPerDay = iMaxAdsPerDay;
					}
				}

				// Read AdEventName's adCooldown property.
				XElement xElemAdCooldown = xElemAdEvent.Element(XML_KEY_AD_COOLDOWN);
				if(xElemAdCooldown != null) {
					double dAdCooldown = 0;
					// AllowThousands with the invariant culture reads "1,500" as 1500, not 1.5.
					if(double.TryParse(xElemAdCooldown.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dAdCooldown)) {
						adEventConfig.AdCooldown = dAdCooldown;
					}
				}

				//startup cooldown
				XElement xElemStartupAdCooldown = xElemAdEvent.Element("StartupAdCooldown");
				if(xElemStartupAdCooldown != null)
				{
					double dStartupAdCooldown = 0;
					if(double.TryParse(xElemStartupAdCooldown.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dStartupAdCooldown)) {
						adEventConfig.StartupAdCooldown = dStartupAdCooldown;
					}
				}
				// Add throws when two events share an EventName, so the duplicate aborts the
				// constructor instead of replacing the first event.
				adEvents.Add(xElemEventName.Value, adEventConfig);
			}

			AdEvents = adEvents;
		}
	}
}
