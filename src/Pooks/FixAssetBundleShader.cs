/*
 * On enable, replaces the renderer material's shader with the one Shader.Find returns for the same
 * name. If that throws, it logs an error with this object as context.
 */
using UnityEngine;

namespace Pooks
{
	public class FixAssetBundleShader : MonoBehaviour 
	{
		protected void OnEnable()
		{
			MeshRenderer  ptrRenderer = GetComponent<MeshRenderer>();
	
			if( ptrRenderer != null )
			{
				try{
					// Reading material gives this renderer its own material instance, so the swap
					// leaves the shared asset untouched.
					string sShader = ptrRenderer.material.shader.name;
					Shader ptrShader = Shader.Find(sShader);
					ptrRenderer.material.shader = ptrShader;
				}
				catch(System.Exception)
				{
					Debug.LogError("Couldnt update shader!", gameObject );
				}
			}
		}
	}
}
