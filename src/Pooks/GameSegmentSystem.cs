using System.Collections.Generic;
using System.Xml;
using Solmevio.Patterns;
using Solmevio.SegmentSystem;

namespace Pooks
{
	/// <summary>
	/// The player's segments: the tags listed in the "Segment" game data file, as last downloaded
	/// (or as bundled before any download). Each element under the root names one tag, e.g.
	/// &lt;Segment&gt;&lt;Tag name="BoaCompra"/&gt;&lt;/Segment&gt;.
	/// </summary>
	public class GameSegmentSystem : SingletonClass<GameSegmentSystem>
	{
		private const string NO_SEGMENT = "none";

		/// <summary>
		/// Reads the tags, hands them to Segmenting and returns them joined by commas ("none" when
		/// there are none), as the server paths take them.
		/// </summary>
		public string GetCachedSegements()
		{
			List<string> lTags = new List<string>();

			string sData = GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.Segment);
			if (!string.IsNullOrEmpty(sData))
			{
				XmlDocument pDoc = new XmlDocument();
				pDoc.XmlResolver = null;
				pDoc.LoadXml(sData);
				foreach (XmlNode pNode in pDoc.DocumentElement.ChildNodes)
				{
					XmlAttribute pName = pNode.Attributes != null ? pNode.Attributes["name"] : null;
					if (pName != null && !string.IsNullOrEmpty(pName.Value))
					{
						lTags.Add(pName.Value);
					}
				}
			}

			Segmenting.GetInstance().SetTags(lTags.ToArray());

			return lTags.Count > 0 ? string.Join(",", lTags.ToArray()) : NO_SEGMENT;
		}
	}
}
