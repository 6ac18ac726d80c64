/*
 * Packs values into a byte list and reads them back off the front of a byte sequence. Each value
 * is converted with BitConverter in the machine's byte order, with no length or type markers, so a
 * reader must grab the same sizes in the same order the writer added them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqExtensions;

namespace PreferredCommunicationProtocol;

/// <summary>
/// Contains commonly used extensions and methods to invoke them.
/// </summary>
public static class Common {
	public static void Add(this List<byte> list, byte[] obj) => list.AddRange(obj);
	/// <summary>
	/// A bool adds one byte and a char adds two.
	/// </summary>
	public static void Add(this List<byte> list, bool obj) => Add(list, BitConverter.GetBytes(obj));
	public static void Add(this List<byte> list, char obj) => Add(list, BitConverter.GetBytes(obj));
	public static void Add(this List<byte> list, UInt16 obj) => Add(list, BitConverter.GetBytes(obj));
	public static void Add(this List<byte> list, Int16 obj) => Add(list, BitConverter.GetBytes(obj));
	public static void Add(this List<byte> list, UInt32 obj) => Add(list, BitConverter.GetBytes(obj));
	public static void Add(this List<byte> list, Int32 obj) => Add(list, BitConverter.GetBytes(obj));
	public static void Add(this List<byte> list, UInt64 obj) => Add(list, BitConverter.GetBytes(obj));
	public static void Add(this List<byte> list, Int64 obj) => Add(list, BitConverter.GetBytes(obj));
	public static void Add(this List<byte> list, float obj) => Add(list, BitConverter.GetBytes(obj));
	public static void Add(this List<byte> list, double obj) => Add(list, BitConverter.GetBytes(obj));
	/// <summary>
	/// Each element adds four bytes with no count in front, so {1, 2} adds eight bytes.
	/// </summary>
	public static void Add(this List<byte> list, uint[] obj) {
		foreach(var i in obj) {
			Add(list, i);
		}
	}
	/// <summary>
	/// Rows are written one after another and their lengths are not recorded.
	/// </summary>
	public static void Add(this List<byte> list, uint[][] obj) {
		foreach(var i in obj) {
			Add(list, i);
		}
	}

	public static byte[] Grab(this IEnumerable<byte> data, int count, out IEnumerable<byte> remainder) {
		// If fewer than count bytes remain, the array is just shorter and no error is raised.
		var taken = data.Take(count).ToArray();
		// TakeAfter comes from LinqExtensions; remainder is not copied here, so it may read the
		// source again.
		remainder = data.TakeAfter(count);
		return taken;
	}
	public static byte Grab(this IEnumerable<byte> data, out IEnumerable<byte> remainder) {
		// On an empty sequence, indexing the empty array throws IndexOutOfRangeException.
		var taken = data.Take(1).ToArray()[0];
		remainder = data.TakeAfter(1);
		return taken;
	}
}
