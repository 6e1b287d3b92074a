/*
 * Drives two lists of GameObjects in opposite directions: objects in activate follow the desired
 * state and objects in deactivate get its inverse. Toggle takes the state from the UIToggle
 * currently notifying, if there is one, and otherwise flips the stored state; SetToggle sets it
 * directly. When m_bPlayAnimation is set, each object first gets PlayDefaultAnimation with the
 * inverted state, and NGUITools.SetActive is used only when that returns no animation.
 */
using UnityEngine;
using Solmevio;

using System.Collections.Generic;

using Solmevio.Utils;
using Solmevio.NGUI;

using Debug = UnityEngine.Debug;

/// <summary>
/// Change the state of all referenced objects, activating or deactivating them.
/// </summary>
public class UIRenrenorToggledObjects : AutoReferenceMonoBehaviour
{
    [Tooltip("Play tween instead of enable/disable. If no PlayTween set, enabled/disable.")]
    public bool m_bPlayTween = false;

    [Tooltip("Play Unity's Animation in reverse when disabled")]
    public bool m_bPlayAnimation = false;

    public List<GameObject> activate;
    public List<GameObject> deactivate;

    /// <summary>
    /// Single-target fields that Awake folds into the lists.
    /// </summary>
    [HideInInspector][SerializeField] GameObject target;
    [HideInInspector][SerializeField] bool inverse = false;

    protected bool m_bState;

    void Awake()
    {
        if (target != null)
        {
            // The target is added only when both lists are empty; otherwise it is cleared and
            // plays no further part.
            if (activate.Count == 0 && deactivate.Count == 0)
            {
                if (inverse)
                {
                    deactivate.Add(target);
                }
                else
                {
                    activate.Add(target);
                }
            }
            else target = null;
        }
    }

    public void Toggle()
    {
        bool bDesiredState;
        // UIToggle.current is non-null only while a UIToggle is notifying, so a toggle-driven call
        // copies that toggle's value.
        if (UIToggle.current != null)
        {
            bDesiredState = UIToggle.current.value;
        }
        else
        {
            bDesiredState = !IsActive();
        }

        // Stored even when the component is disabled; the objects are then left as they are until
        // a later call runs while it is enabled.
        m_bState = bDesiredState;

        if (enabled)
        {
            for (int i = 0; i < activate.Count; ++i)
            {
                Set(activate[i], bDesiredState);
            }

            for (int i = 0; i < deactivate.Count; ++i)
            {
                Set(deactivate[i], !bDesiredState);
            }
        }
    }

    void Set(GameObject go, bool state)
    {
        if (go == null) return;
        
        bool bDefaultAnimationPlayed = false;

        if (m_bPlayAnimation)
        {
            var animation = Solmevio.Utils.RenrenorGeneralUtility.PlayDefaultAnimation(go, !state);
            if (animation != null)
            {
                // When an animation was returned, SetActive is skipped and the object's active
                // state is left unchanged.
                bDefaultAnimationPlayed = true;
            }
        }

        if (!bDefaultAnimationPlayed)
        {
            NGUITools.SetActive(go, state);
        }
    }

    public bool IsActive()
    {
        return m_bState;
    }

    public override void EditorOnScanStart(bool bInverse)
    {
        base.EditorOnScanStart(bInverse);
    }

    public override void EditorOnScan(bool bInverse)
    {
        base.EditorOnScan(bInverse);

        // Renaming runs only on the inverse pass; on a component named "Menu", activate[0] becomes
        // "Menu.activate[0]".
        if (bInverse)
        {
            for (int i = 0; i < activate.Count; i++)
            {
                if (activate[i] != null)
                {
                    activate[i].name = string.Format("{0}.activate[{1}]", name, i);
                }
            }

            for (int i = 0; i < deactivate.Count; i++)
            {
                if (deactivate[i] != null)
                {
                    deactivate[i].name = string.Format("{0}.deactivate[{1}]", name, i);
                }
            }
        }
    }

    public void SetToggle(bool bEnable)
    {
        // Applies the same loops as Toggle, but with the given state instead of one read from a
        // UIToggle or flipped.
        m_bState = bEnable;

        if (enabled)
        {
            for (int i = 0; i < activate.Count; ++i)
            {
                Set(activate[i], bEnable);
            }

            for (int i = 0; i < deactivate.Count; ++i)
            {
                Set(deactivate[i], !bEnable);
            }
        }
    }
}
