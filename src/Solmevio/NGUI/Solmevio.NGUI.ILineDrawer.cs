/*
 * Returns the Vector3 point at fDistance along a drawn line.
 */
using UnityEngine;

namespace Solmevio.NGUI
{
    public interface ILineDrawer
    {
        Vector3 GetPositionAtDistance(float fDistance);
    }
}
