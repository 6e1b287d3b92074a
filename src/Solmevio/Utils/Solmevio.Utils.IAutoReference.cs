/*
 * Hooks for an editor scan; gameObject and name match Unity Component members, so a MonoBehaviour
 * satisfies them through inherited members.
 */
using UnityEngine;

namespace Solmevio.Utils
{
    public interface IAutoReference
    {
        GameObject gameObject
        {
            get;
        }

        string name
        {
            get;
        }

        void EditorOnScanStart(bool bInverse);

        void EditorOnScan(bool bInverse);
    }
}
