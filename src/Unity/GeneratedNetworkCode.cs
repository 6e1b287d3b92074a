/*
 * Reads and writes player data and board changes with Unity's NetworkReader and NetworkWriter, one
 * field at a time. Each read method must take fields in the same order as its write method, or
 * later values shift. Arrays carry a ushort count first, and a null array is sent as zero.
 */
using UnityEngine;
using UnityEngine.Networking;

using Gartetec.Networking;
using Pooks.Networking;

namespace Unity
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class GeneratedNetworkCode
	{

		/// <summary>
		/// Reads the id, name and image URL in the order the writer sends them.
		/// </summary>
		public static GameNetworkPlayer.NetworkPlayerData _ReadNetworkPlayerData_GameNetworkPlayer(NetworkReader reader)
		{
			return new GameNetworkPlayer.NetworkPlayerData()
			{
				m_iId = (int)reader.ReadPackedUInt32(),
				m_sName = reader.ReadString(),
				m_sImageUrl = reader.ReadString(),
			}
;
		}

		public static void _WriteNetworkPlayerData_GameNetworkPlayer(NetworkWriter writer, GameNetworkPlayer.NetworkPlayerData value)
		{
			// The unchecked cast lets a negative id survive the trip back to int, but it packs to
			// the longest form.
			writer.WritePackedUInt32((uint)value.m_iId);
			writer.Write(value.m_sName);
			writer.Write(value.m_sImageUrl);
		}

		public static BoardChangeData _ReadBoardChangeData_None(NetworkReader reader)
		{
			return new BoardChangeData()
			{
				m_iId = (int)reader.ReadPackedUInt32(),
				m_iLineColumn = (int)reader.ReadPackedUInt32(),
				m_iValueStatus = (int)reader.ReadPackedUInt32(),
			}
;
		}

		public static BoardChangeData[] _ReadArrayBoardChangeData_None(NetworkReader reader)
		{
			// The count comes first as a plain ushort and is not packed.
			ushort num = reader.ReadUInt16();
			// A zero count gives an empty array, so a null sent by the writer comes back non-null.
			if (num == 0)
				return new BoardChangeData[0];

			BoardChangeData[] output = new BoardChangeData[num];
			for (int i = 0; i < num; i++)
			{
				// Each element takes its three packed ints in id, line-column, value-status order.
				output[i] = _ReadBoardChangeData_None(reader);
			}

			return output;
		}
		public static void _WriteBoardChangeData_None(NetworkWriter writer, BoardChangeData value)
		{
			writer.WritePackedUInt32((uint)value.m_iId);
			writer.WritePackedUInt32((uint)value.m_iLineColumn);
			writer.WritePackedUInt32((uint)value.m_iValueStatus);
		}

		public static void _WriteArrayBoardChangeData_None(NetworkWriter writer, BoardChangeData[] value)
		{
			WriteBoardChangeDataArray(writer, value);
		}
		public static void WriteBoardChangeDataArray(NetworkWriter writer, BoardChangeData[] value)
		{
			if (value == null)
			{
				// A null array is sent as a zero count with no elements.
				writer.Write((ushort)0);
			}
			else
			{
				ushort len = (ushort)value.Length;
				// The count goes before the elements, so the reader can size its array first.
				writer.Write(len);
				for (ushort i = 0; i < value.Length; i++)
				{
					_WriteBoardChangeData_None(writer, value[i]);
				}
			}
		}

	}
}
