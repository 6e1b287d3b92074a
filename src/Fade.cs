/*
 * Forces one alpha value onto every mesh renderer, sprite renderer, tk2d text mesh and Spine
 * skeleton under this object, keeping each one's RGB. RefreshComponents caches the components in
 * Awake, and Update calls UpdateFade each frame to write m_fAlpha to them. FadeTo is a coroutine
 * that moves m_fAlpha from a start value to an end value over a duration. Because Update keeps
 * reapplying that field, the last value FadeTo sets stays in effect after it ends. Components
 * added after the cache is built are not touched until RefreshComponents runs again.
 */
using UnityEngine;
using System.Collections;

public class Fade : MonoBehaviour
{
    // CACHE
    private MeshRenderer[] m_lMeshRenderers;
    private SpriteRenderer[] m_lSpriteRenderers;
    private tk2dTextMesh[] m_lTk2dTextMesh;
    private Spine.Unity.SkeletonAnimation[] m_pSpineSkeletons;

    // INSPECTOR FIELDS
    [SerializeField]
    private float m_fAlpha;
    /// <summary>
    /// When true, the cache also collects components on inactive children, so they already carry
    /// the current alpha when they are switched on.
    /// </summary>
    [SerializeField]
    private bool m_bFadeInactive;

    // UNITY INTERFACE
    protected virtual void Awake()
    {
        RefreshComponents();
    }

    public void RefreshComponents()
    {
        // Cache all mesh renderer components:
        m_lMeshRenderers = GetComponentsInChildren<MeshRenderer>(m_bFadeInactive);
        // Cache all sprite renderer components:
        m_lSpriteRenderers = GetComponentsInChildren<SpriteRenderer>(m_bFadeInactive);
        // Cache all tk2d textmesh components:
        m_lTk2dTextMesh = GetComponentsInChildren<tk2dTextMesh>(m_bFadeInactive);
        // Cache potential spine object:
        m_pSpineSkeletons = GetComponentsInChildren<Spine.Unity.SkeletonAnimation>(m_bFadeInactive);
    }


    protected virtual void Update()
    {
        UpdateFade();
    }

    // PRIVATE METHODS
    private void UpdateFade()
    {
        // Update all mesh renderers:
        if (m_lMeshRenderers != null)
        {
            for (int i = 0; i < m_lMeshRenderers.Length; i++)
            {
                MeshRenderer pMeshRend = m_lMeshRenderers[i];

                // Null checks:
                if (pMeshRend != null && pMeshRend.material != null && pMeshRend.material.HasProperty("_Color"))
                {
                    // Apply color and alpha:
                    Color pMeshColor = pMeshRend.material.color;
                    // Only alpha is replaced and the material's RGB is kept. Materials without a
                    // _Color property are skipped, since material.color reads and writes that
                    // property.
                    pMeshColor.a = m_fAlpha;
                    pMeshRend.material.color = pMeshColor;
                }
            }
        }

        // Update all sprite renderers:
        if (m_lSpriteRenderers != null)
        {
            for (int i = 0; i < m_lSpriteRenderers.Length; i++)
            {
                SpriteRenderer pSpriteRend = m_lSpriteRenderers[i];

                // Null checks:
                if (pSpriteRend != null)
                {
                    // Apply color and alpha:
                    Color pSpriteColor = pSpriteRend.color;
                    pSpriteColor.a = m_fAlpha;
                    pSpriteRend.color = pSpriteColor;
                }
            }
        }

        // Update all tk2d textmesh components:
        if (m_lTk2dTextMesh != null)
        {
            for (int i = 0; i < m_lTk2dTextMesh.Length; i++)
            {
                tk2dTextMesh pTk2dTextMesh = m_lTk2dTextMesh[i];

                // Null checks:
                if (pTk2dTextMesh != null)
                {
                    // Apply color and alpha:
                    Color pTk2dTextMeshColor = pTk2dTextMesh.color;
                    pTk2dTextMeshColor.a = m_fAlpha;
                    pTk2dTextMesh.color = pTk2dTextMeshColor;
                }
            }
        }

        // Update all spine skeletons:
        if(m_pSpineSkeletons != null)
        {
            foreach(Spine.Unity.SkeletonAnimation pSkeleton in m_pSpineSkeletons)
            {
                pSkeleton.skeleton.A = m_fAlpha;
            }
        }
    }

    public IEnumerator FadeTo(float fStartAlpha, float fEndAlpha, float fDuration)
    {
        float t = 0;

        while (t < fDuration)
        {
            // t / fDuration runs from 0 up to just below 1. With start 0, end 1 and a duration of
            // 2, t = 0.5 gives an alpha of 0.25.
            m_fAlpha = Mathf.Lerp(fStartAlpha, fEndAlpha, t / fDuration);
            UpdateFade();
            yield return null;
            // MoveTowards stops t at fDuration, so the loop ends on the frame where t reaches it.
            // A duration of 0 or less skips the loop and jumps straight to fEndAlpha.
            t = Mathf.MoveTowards(t, fDuration, Time.deltaTime);
        }

        m_fAlpha = fEndAlpha;
        UpdateFade();
        yield return null;
    }
}
