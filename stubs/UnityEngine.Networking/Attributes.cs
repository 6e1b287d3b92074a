// Stand-in for UNET's attributes (UnityEngine.Networking; outside engine service, not available here): they mark commands, client calls and synced fields, which the weaver stand-in (Weaver.cs) sends across.
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public int channel;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
        public int channel;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }
}
