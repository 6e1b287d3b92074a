// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs (outside library, not available here): values kept through PlayerPrefs in a masked form with a check value; a stored value changed outside ObscuredPrefs raises onAlterationDetected.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private const string Secret = "ObscuredPrefs";

        // Keys of the callers that hold writes back; while any is held, Set and Save store nothing.
        private static readonly HashSet<string> s_locks = new HashSet<string>();

        /// <summary>
        /// Called when a stored value fails its check, i.e. was changed outside ObscuredPrefs.
        /// </summary>
        public static Action onAlterationDetected;

        public static void LockSave(string owner)
        {
            s_locks.Add(owner);
        }

        public static void UnlockSave(string owner)
        {
            s_locks.Remove(owner);
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void Save()
        {
            if (s_locks.Count == 0)
            {
                PlayerPrefs.Save();
            }
        }

        public static void SetString(string key, string value)
        {
            if (s_locks.Count == 0)
            {
                PlayerPrefs.SetString(key, Encode(key, value ?? string.Empty));
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Read(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetLong(string key, long value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static long GetLong(string key, long defaultValue)
        {
            long value;
            return long.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        // Stored form: the value's bytes masked with bytes of the key, in Base64, then ':' and the check value.
        private static string Encode(string key, string value)
        {
            return Convert.ToBase64String(Mask(key, Encoding.UTF8.GetBytes(value))) + ":" + Check(key, value);
        }

        private static bool Read(string key, out string value)
        {
            value = null;
            if (!PlayerPrefs.HasKey(key))
            {
                return false;
            }
            string stored = PlayerPrefs.GetString(key, string.Empty);
            int colon = stored.LastIndexOf(':');
            try
            {
                if (colon > 0)
                {
                    value = Encoding.UTF8.GetString(Mask(key, Convert.FromBase64String(stored.Substring(0, colon))));
                }
            }
            catch (FormatException)
            {
                value = null;
            }
            if (value == null || stored.Substring(colon + 1) != Check(key, value))
            {
                value = null;
                if (onAlterationDetected != null)
                {
                    onAlterationDetected();
                }
                return false;
            }
            return true;
        }

        private static byte[] Mask(string key, byte[] data)
        {
            byte[] mask = Encoding.UTF8.GetBytes(Secret + key);
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= mask[i % mask.Length];
            }
            return data;
        }

        // FNV-1a over key and value, so a value moved to another key fails too.
        private static string Check(string key, string value)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(Secret + "\n" + key + "\n" + value))
            {
                hash = (hash ^ b) * 16777619;
            }
            return hash.ToString("x8", CultureInfo.InvariantCulture);
        }
    }
}
