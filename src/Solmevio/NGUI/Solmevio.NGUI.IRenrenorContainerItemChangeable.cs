/*
 * Adds and removes Action listeners for item changes.
 */
using System;

namespace Solmevio.NGUI
{
    public interface IRenrenorContainerItemChangeable
    {
        void AddOnItemChange(Action del);

        void RemoveOnItemChange(Action del);
    }
}
