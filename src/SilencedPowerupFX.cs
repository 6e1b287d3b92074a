/*
 * Holds the text mesh into which SilencePowerup writes the remaining silence seconds.
 */
using UnityEngine;
using Solmevio.Trigger;

public class SilencedPowerupFX : MonoBehaviour
{
    [SerializeField]
    public tk2dTextMesh pDurationText;
}
