/*
 * Downloads an image for a target GameObject and shows it on the target's UITexture. OnLoadStart
 * hides the target, clears its texture and deletes any saved copy for the URL; OnLoadDone then
 * restores visibility, applies the texture and runs the callback. GetWWWValue turns the response
 * into a texture, re-decoding it into a chosen format when one is set. ToBytes and ParseBytes
 * convert textures to and from encoded image bytes for serialisation.
 */
using System;
using UnityEngine;
using Solmevio.Utils;

namespace Solmevio.Web
{
	public class ImageToDownload : GameObjectToDownloadBase, ISerializableWWW
	{
		protected bool m_bWasActive = false;
		protected bool m_bLocalCacheLoaded = false;

		/// <summary>
		/// When set, GetWWWValue decodes the response into a new Texture2D of this format without
		/// mipmaps. When null, the WWW's own texture is returned.
		/// </summary>
		public TextureFormat? m_eTextureFormat = null;
		
		protected UITexture m_pTexture;
		protected GameObject m_pLoadingImage;

		// Constructors
		public ImageToDownload(GameObject target, string sUrl, UtilityWWW.Callback callback, object defaultValue, bool bWithHue) :
			base(target, sUrl, callback, defaultValue)
		{
		}
		
		public ImageToDownload(GameObject target, string sUrl, UtilityWWW.Callback callback, object defaultValue) :
			base(target, sUrl, callback, defaultValue)
		{
		}
		public ImageToDownload(GameObject target, string sUrl, UtilityWWW.Callback callback) :
			base(target, sUrl, callback, null)
		{
		}
		public ImageToDownload(GameObject target, string sUrl) :
			base(target, sUrl, null, null)
		{
		}
		public static void ClearDownloadedTexture(GameObject gameObject)
		{
			UITexture pUITexture = gameObject.GetComponent<UITexture>();
			if (pUITexture != null)
			{
				pUITexture.mainTexture = null;
			}
		}
		
		public GameObject GetLoadingImage() { return m_pLoadingImage; }

		public override object GetWWWValue(WWW wwwObject)
		{
			Texture pTexture = wwwObject.texture;
			if (m_eTextureFormat != null && pTexture != null)
			{
				Texture2D pTexture2D = new Texture2D(pTexture.width, pTexture.height, m_eTextureFormat.Value, false);
				wwwObject.LoadImageIntoTexture(pTexture2D);
				
				return pTexture2D;
			}
			else
			{
				return pTexture;
			}
		}

		public override bool IsLoadable()
		{
			// Loading also needs a UITexture on the target, which GetUITexture looks up and
			// caches.
			return (base.IsLoadable() 
			        && (GetUITexture() != null));
		}

		public override void OnLoadStart()
		{
			base.OnLoadStart();
			
			// Records whether the texture was visible, so OnLoadDone can restore that state when
			// the target has no parent.
			m_bWasActive = IsTargetVisible();
			SetTargetVisible(false);
			ClearDownloadedTexture(m_Target);

			Boolean bForceDownload = false;
			if (!bForceDownload)
			{
				RenrenorDownloadedObjHelper pDownloadHelper = new RenrenorDownloadedObjHelper();
				pDownloadHelper.DeleteSaved(m_sUrl);
			}
		}

		public override void OnLoadDone(object obj)
		{
			base.OnLoadDone(obj);
			
			if (IsLoadable())
			{
				Transform pParentTransform = m_Target.transform.parent;
				Boolean bShow = false;
				// An active parent shows the texture, no parent restores the earlier visibility,
				// and an inactive parent keeps it hidden.
				if (pParentTransform != null 
				    && pParentTransform.gameObject.activeInHierarchy)
				{
					bShow = true;
				}
				else if (m_bWasActive
				         && pParentTransform == null)
				{
					bShow = true;
				}
				SetTargetVisible(bShow);
			}
			// Called even when not loadable, since ApplyContentValue checks IsLoadable itself; the
			// callback runs in every case.
			ApplyContentValue(obj);
			
			ExecuteCallback();
		}

		public override void OnLoadError(string sError)
		{
			base.OnLoadError(sError);
		}

		public override bool IsValidValue(object value)
		{
			return (value != null
			        && value is Texture);
		}

		public override void ApplyContentValue(object value)
		{
			if (IsValidValue(value)
			    && IsLoadable())
			{
				Texture pTexture = (Texture) value;

				UITexture pUITexture = GetUITexture();
				if (pUITexture)
				{
					pUITexture.mainTexture = (Texture2D) pTexture;
				}
				else
				{
					m_Target.GetComponent<Renderer>().material.mainTexture = pTexture;
				}
			}
		}

		protected void SetTargetVisible(Boolean bVisible)
		{
			if (GetUITexture() != null)
			{
				UITexture pTexture = GetUITexture();
				pTexture.UpdateVisibility(bVisible, bVisible);
				return;
			}
		}

		protected Boolean IsTargetVisible()
		{
			UITexture pTexture = GetUITexture();
			return (pTexture != null && pTexture.isVisible);
		}

		public UITexture GetUITexture()
		{
			// The component is looked up once and cached, but a null result is looked up again on
			// the next call.
			if(m_Target != null && m_pTexture == null)	{
				m_pTexture = m_Target.GetComponent<UITexture>();
			}
			return m_pTexture;
		}

		#region TextureParser

		public byte[] ToBytes(object pTarget)
		{
			byte[] vBytes = null;

			if (pTarget is Texture2D)
			{ 
				Texture2D pTexture = (Texture2D) pTarget;
				// Anything other than a Texture2D yields null.
				vBytes = pTexture.EncodeToPNG();
			}

			return vBytes;
		}

		public object ParseBytes(byte[] vBytes)
		{
			// The 0×0 size is only initial, because LoadImage resizes the texture to match the
			// decoded PNG or JPG data.
			Texture2D pTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			pTexture.LoadImage(vBytes);

			return pTexture;
		}

		#endregion TextureParser
	}
}
