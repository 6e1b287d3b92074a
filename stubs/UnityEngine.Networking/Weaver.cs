// Stand-in for UNET's weaver (UnityEngine.Networking; an engine build tool, not available here): in a built game a
// [Command] called on a client goes to the server's copy of the object, a [ClientRpc] called on the server goes to
// every client, and [SyncVar] fields go from the server to the clients. Here the marked methods are patched when the
// first network manager wakes (with Harmony), and SyncVars are compared on the server each frame. Values are written
// as UNET writes them: plain types here, the game's own types by its GeneratedNetworkCode.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace UnityEngine.Networking
{
    internal static class Weaver
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static bool s_bPatched;
        // The method a received message is running, which its patch lets through once.
        private static MethodBase s_pReceived;
        private static Type s_tGeneratedCode;
        private static readonly Dictionary<Type, FieldInfo[]> s_dSyncVars = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<string, MethodInfo> s_dGenerated = new Dictionary<string, MethodInfo>();

        internal static void Patch()
        {
            if (s_bPatched)
                return;
            s_bPatched = true;
            Harmony pHarmony = new Harmony("UnityEngine.Networking.Weaver");
            HarmonyMethod pCommand = new HarmonyMethod(typeof(Weaver).GetMethod("CommandPrefix", BindingFlags.Static | BindingFlags.NonPublic));
            HarmonyMethod pRpc = new HarmonyMethod(typeof(Weaver).GetMethod("RpcPrefix", BindingFlags.Static | BindingFlags.NonPublic));
            foreach (Assembly pAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (pAssembly.IsDynamic || !References(pAssembly, typeof(NetworkBehaviour).Assembly))
                    continue;
                if (s_tGeneratedCode == null)
                    s_tGeneratedCode = pAssembly.GetType("Unity.GeneratedNetworkCode");
                foreach (Type t in pAssembly.GetTypes())
                {
                    if (!t.IsSubclassOf(typeof(NetworkBehaviour)))
                        continue;
                    foreach (MethodInfo m in t.GetMethods(Members))
                    {
                        if (m.IsDefined(typeof(CommandAttribute), false))
                            pHarmony.Patch(m, pCommand);
                        else if (m.IsDefined(typeof(ClientRpcAttribute), false))
                            pHarmony.Patch(m, pRpc);
                    }
                }
            }
        }

        private static bool References(Assembly pAssembly, Assembly pNetworking)
        {
            if (pAssembly == pNetworking)
                return true;
            string sName = pNetworking.GetName().Name;
            return Array.Exists(pAssembly.GetReferencedAssemblies(), pName => pName.Name == sName);
        }

        /// <summary>
        /// On the server (a host's own client included) a command runs where it is called; on a client it is sent.
        /// </summary>
        private static bool CommandPrefix(NetworkBehaviour __instance, object[] __args, MethodBase __originalMethod)
        {
            if (IsReceived(__originalMethod) || NetworkServer.active)
                return true;
            NetworkClient pClient = NetworkManager.singleton != null ? NetworkManager.singleton.client : null;
            if (pClient == null || pClient.m_pLink == null)
            {
                Debug.LogError("Command function " + __originalMethod.Name + " called without an active client.");
                return false;
            }
            pClient.m_pLink.Send(Call(MessageType.Command, __instance, __originalMethod, __args));
            return false;
        }

        /// <summary>
        /// On the server a client call goes to every remote client and runs for the host's own client; a client
        /// can't make one.
        /// </summary>
        private static bool RpcPrefix(NetworkBehaviour __instance, object[] __args, MethodBase __originalMethod)
        {
            if (IsReceived(__originalMethod))
                return true;
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function " + __originalMethod.Name + " called on client.");
                return false;
            }
            NetworkServer.SendToRemote(Call(MessageType.Rpc, __instance, __originalMethod, __args));
            return NetworkServer.HasLocalConnection();
        }

        private static bool IsReceived(MethodBase pMethod)
        {
            if (s_pReceived == null || s_pReceived.MetadataToken != pMethod.MetadataToken || s_pReceived.Module != pMethod.Module)
                return false;
            s_pReceived = null;
            return true;
        }

        internal static NetworkWriter Message(MessageType eType, NetworkInstanceId pNetId)
        {
            NetworkWriter pWriter = new NetworkWriter();
            pWriter.Write((byte)eType);
            pWriter.WritePackedUInt32(pNetId.Value);
            return pWriter;
        }

        private static NetworkWriter Call(MessageType eType, NetworkBehaviour pBehaviour, MethodBase pMethod, object[] vArgs)
        {
            NetworkWriter pWriter = Message(eType, pBehaviour.netId);
            pWriter.Write(pMethod.Name);
            ParameterInfo[] vParameters = pMethod.GetParameters();
            for (int i = 0; i < vParameters.Length; i++)
                Write(pWriter, vParameters[i].ParameterType, vArgs[i]);
            return pWriter;
        }

        /// <summary>
        /// Runs the command or client call that the message names on the object's behaviour that has it.
        /// </summary>
        internal static void Receive(NetworkIdentity pIdentity, NetworkReader pReader)
        {
            string sMethod = pReader.ReadString();
            foreach (NetworkBehaviour pBehaviour in pIdentity.GetComponents<NetworkBehaviour>())
            {
                MethodInfo pMethod = FindMethod(pBehaviour.GetType(), sMethod);
                if (pMethod == null)
                    continue;
                ParameterInfo[] vParameters = pMethod.GetParameters();
                object[] vArgs = new object[vParameters.Length];
                for (int i = 0; i < vArgs.Length; i++)
                    vArgs[i] = Read(pReader, vParameters[i].ParameterType);
                s_pReceived = pMethod;
                try
                {
                    pMethod.Invoke(pBehaviour, vArgs);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                finally
                {
                    s_pReceived = null;
                }
                return;
            }
            Debug.LogError("Found no behaviour for incoming message " + sMethod);
        }

        private static MethodInfo FindMethod(Type t, string sName)
        {
            for (; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Members))
                {
                    if (m.Name == sName && (m.IsDefined(typeof(CommandAttribute), false) || m.IsDefined(typeof(ClientRpcAttribute), false)))
                        return m;
                }
            }
            return null;
        }

        // ---- SyncVars ----
        internal static FieldInfo[] SyncVars(Type tBehaviour)
        {
            FieldInfo[] vFields;
            if (s_dSyncVars.TryGetValue(tBehaviour, out vFields))
                return vFields;
            List<FieldInfo> lFields = new List<FieldInfo>();
            for (Type t = tBehaviour; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                lFields.AddRange(Array.FindAll(t.GetFields(Members), f => f.IsDefined(typeof(SyncVarAttribute), false)));
            return s_dSyncVars[tBehaviour] = lFields.ToArray();
        }

        internal static byte[] Value(NetworkBehaviour pBehaviour, FieldInfo pField)
        {
            NetworkWriter pWriter = new NetworkWriter();
            Write(pWriter, pField.FieldType, pField.GetValue(pBehaviour));
            return pWriter.ToArray();
        }

        /// <summary>
        /// A SyncVar's new value on a client: a hook is called with it (the hook stores it), else it is stored. The
        /// values an object is spawned with are stored without hooks.
        /// </summary>
        internal static void ReadSyncVar(NetworkIdentity pIdentity, NetworkReader pReader, bool bInitial)
        {
            NetworkBehaviour pBehaviour = pIdentity.GetComponents<NetworkBehaviour>()[(int)pReader.ReadPackedUInt32()];
            string sField = pReader.ReadString();
            FieldInfo pField = Array.Find(SyncVars(pBehaviour.GetType()), f => f.Name == sField);
            object oValue = Read(pReader, pField.FieldType);
            string sHook = pField.GetCustomAttribute<SyncVarAttribute>().hook;
            if (bInitial || string.IsNullOrEmpty(sHook))
                pField.SetValue(pBehaviour, oValue);
            else
                CallHook(pBehaviour, sHook, oValue);
        }

        /// <summary>
        /// A SyncVar set on a host's server: the host's own client sees the change through the hook too, called while
        /// the field still holds the old value (as UNET's setter does), and the field then holds the new one.
        /// </summary>
        internal static void HostHook(NetworkBehaviour pBehaviour, FieldInfo pField, byte[] vOld)
        {
            string sHook = pField.GetCustomAttribute<SyncVarAttribute>().hook;
            if (string.IsNullOrEmpty(sHook))
                return;
            object oNew = pField.GetValue(pBehaviour);
            pField.SetValue(pBehaviour, Read(new NetworkReader(vOld), pField.FieldType));
            CallHook(pBehaviour, sHook, oNew);
            pField.SetValue(pBehaviour, oNew);
        }

        private static void CallHook(NetworkBehaviour pBehaviour, string sHook, object oValue)
        {
            for (Type t = pBehaviour.GetType(); t != typeof(NetworkBehaviour); t = t.BaseType)
            {
                MethodInfo pHook = t.GetMethod(sHook, Members);
                if (pHook == null)
                    continue;
                try
                {
                    pHook.Invoke(pBehaviour, new[] { oValue });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return;
            }
        }

        // ---- values ----
        private static void Write(NetworkWriter pWriter, Type t, object oValue)
        {
            if (t == typeof(int))
                pWriter.WriteBytes(BitConverter.GetBytes((int)oValue));
            else if (t == typeof(short))
                pWriter.WriteBytes(BitConverter.GetBytes((short)oValue));
            else if (t == typeof(float))
                pWriter.WriteBytes(BitConverter.GetBytes((float)oValue));
            else if (t == typeof(bool))
                pWriter.Write((byte)((bool)oValue ? 1 : 0));
            else if (t == typeof(string))
                pWriter.Write((string)oValue);
            else
                Generated("_Write", t).Invoke(null, new[] { pWriter, oValue });
        }

        private static object Read(NetworkReader pReader, Type t)
        {
            if (t == typeof(int))
                return BitConverter.ToInt32(pReader.ReadBytes(4), 0);
            if (t == typeof(short))
                return BitConverter.ToInt16(pReader.ReadBytes(2), 0);
            if (t == typeof(float))
                return BitConverter.ToSingle(pReader.ReadBytes(4), 0);
            if (t == typeof(bool))
                return pReader.ReadByte() != 0;
            if (t == typeof(string))
                return pReader.ReadString();
            return Generated("_Read", t).Invoke(null, new object[] { pReader });
        }

        /// <summary>
        /// The game's generated reader or writer of a type: _Write...(writer, value) or _Read...(reader); looked up once
        /// (SyncVars are written every frame).
        /// </summary>
        private static MethodInfo Generated(string sPrefix, Type t)
        {
            MethodInfo pFound;
            if (!s_dGenerated.TryGetValue(sPrefix + t.FullName, out pFound))
                s_dGenerated[sPrefix + t.FullName] = pFound = FindGenerated(sPrefix, t);
            return pFound;
        }

        private static MethodInfo FindGenerated(string sPrefix, Type t)
        {
            if (s_tGeneratedCode != null)
            {
                foreach (MethodInfo m in s_tGeneratedCode.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    if (!m.Name.StartsWith(sPrefix))
                        continue;
                    ParameterInfo[] vParameters = m.GetParameters();
                    if (sPrefix == "_Write" ? vParameters.Length == 2 && vParameters[1].ParameterType == t : m.ReturnType == t)
                        return m;
                }
            }
            throw new NotSupportedException("No network reader or writer for " + t);
        }
    }
}
