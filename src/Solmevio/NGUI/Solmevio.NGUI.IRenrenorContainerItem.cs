/*
 * Container layout item: its GameObject, an alignment for each int axis, and its Vector3 size.
 */
using UnityEngine;

namespace Solmevio.NGUI
{
    public interface IRenrenorContainerItem
    {
        GameObject gameObject
        {
            get;
        }

        ContainerAlignment.Alignment_Type GetAlignment(int axis);

        Vector3 GetSize();
    }
}
