/*
 * Gathers small value types and static helpers: rectangle pairs for summary items, int wrappers
 * and keys, a byte-mask helper, an in-place block cipher over 32-bit words, and an int-array
 * comparison. None of these types holds static state. The cipher and the comparer work only on
 * their arguments, and the structs simply carry values.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Summaries.Items;


#region SummaryRowBounds ---------------------------------------------------------------------

internal struct SummaryEntry
{
	#region Constructor SummaryRowBounds -----------------------------------------

	public SummaryEntry(Rectangle bounds, Rectangle content)
	{
		// Assigning a fresh value first zeroes every field, leaving item null, so all fields are
		// assigned before the constructor returns.
		this = new SummaryEntry();
		itemBounds = bounds;
		contentBounds = content;
	}


	/// <summary>
	/// Use when the content fills the whole item; both rectangles are the same.
	/// </summary>
	public SummaryEntry(Rectangle bounds)
	{
		this = new SummaryEntry();
		itemBounds = bounds;
		contentBounds = bounds;
	}


	#endregion

	#region Fields ------------------

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ISummaryItem item;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Rectangle itemBounds;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Rectangle contentBounds;

	#endregion

	#region Factory ------------------------

	public static SummaryEntry FromDrawContext(DrawContext context)
	{
		// Content bounds come from the context's current clip, not from its bounds.
		return new SummaryEntry(context.Bounds, context.GetCurrentClip());
	}

	public static SummaryEntry FromLayout(NodeLayoutInfo layout)
	{
		return new SummaryEntry(layout.NodeBounds, layout.ContentBounds);
	}

	#endregion
}

#endregion


#region PackedValue ---------------------------------------------------------------------

[Suppress]
internal struct PackedValue
{
	#region Members -----------------------------

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public readonly int rawValue;

	#endregion

	#region Constructors ------------------------

	public PackedValue(int value)
	{
		rawValue = value;
	}

	#endregion

}

#endregion

#region BitMasks ---------------------------------------------------------------------

internal static class BitMasks
{
	public static int GetHighByteMask(int value)
	{
		// Keeps bits 24 to 31 and clears the rest: 0x12345678 gives 0x12000000. A negative input
		// keeps its sign bit.
		return value & unchecked((int)0xff000000);
	}
}

#endregion

#region CompositeKey ---------------------------------------------------------------------

internal struct CompositeKey
{
	#region Members ---------------------------

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int mKeyValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly byte mFlags;

	#endregion

	#region Constructors --------------------------

	public CompositeKey(int keyValue, byte flags)
	{
		// Zero-filling first lets the instance call SetKeyValue run, since a struct constructor
		// cannot call instance methods before every field is assigned.
		this = default(CompositeKey);
		SetKeyValue(keyValue);
		mFlags = flags;
	}

	#endregion

	#region Properties --------------------------

	[Suppress]
	public int GetKeyValue()
	{
		return mKeyValue;
	}
	[Suppress]
	public byte GetFlags()
	{
		return mFlags;
	}
	#endregion

	#region Methods ----------------------------

	public void SetKeyValue(int keyValue)
	{
		mKeyValue = keyValue;
	}
	#endregion
	#region Comparations ---------------------

	public override bool Equals(object obj)
	{
		if (obj is CompositeKey)
		{
			CompositeKey other = (CompositeKey)obj;
			return IsEqualTo(other);
		}

		return false;
	}

	/// <summary>
	/// Only the key value is compared, so keys that differ only in flags are equal. GetHashCode
	/// also uses the key value alone, which keeps equal keys hashing the same.
	/// </summary>
	public bool IsEqualTo(CompositeKey other)
	{
		return other.GetKeyValue() == GetKeyValue();
	}

	public static bool operator ==(CompositeKey a, CompositeKey b)
	{
		CompositeKey other = b;
		return a.IsEqualTo(other);
	}

	public static bool operator !=(CompositeKey a, CompositeKey b)
	{
		CompositeKey left = a;
		CompositeKey right = b;
		// Defined through == so that the two operators cannot disagree.
		return !(left == right);
	}

	public override int GetHashCode()
	{
		return GetKeyValue().GetHashCode();
	}
	#endregion


	public override string ToString()
	{
		return GetKeyValue().ToString();
	}
}

#endregion

#region BlockCipher ---------------------------------------------------------------------

internal static class BlockCipher
{
	private static uint Mix(uint sum, uint y, uint z, int p, uint e, uint[] key)
	{
		// Round function that mixes the neighbouring words y and z, the running sum, and the key
		// word chosen by the low two bits of p XOR e.
		return (((z >> 5) ^ (y << 2)) + ((y >> 3) ^ (z << 4)))
			^ ((sum ^ y) + (key[(p & 3) ^ e] ^ z));
	}

	public static void Encrypt(byte[] data, int offset, int length, byte[] key)
	{
		if (data == null || data.Length == 0)
		{
			return;
		}

		// Requires the range to fit in the array, a length that is a multiple of 4, and at least 8
		// bytes (two 32-bit words). A null or empty array returns without change.
		if (offset + length > data.Length
			|| length % 4 != 0
			|| length < 8)
		{
			throw new ArgumentException("Plaintext form is incorrect (default)");
		}
		if (key == null || key.Length > 16)
		{
			throw new ArgumentNullException("Faulty key");
		}

		uint[] values = new uint[length / 4];
		ToUInt32Array(data, offset, length, values, 0);

		// The key is packed into four little-endian words. A 16-byte key fills all four; an 8-byte
		// key fills two and leaves the others zero.
		uint[] keyValues = new uint[4];

		ToUInt32Array(key, 0, key.Length, keyValues, 0);
		EncryptBlock(values, keyValues);
		ToByteArray(values, 0, values.Length, data, offset);
	}

	private static void EncryptBlock(uint[] v, uint[] key)
	{
		int last = v.Length - 1;

		if (last < 1)
		{
			return;
		}

		uint y;
		uint z = v[last];
		uint sum = 0;
		uint newValue;


		// Fewer rounds for more words: 2 words give 6 + 52 / 2 = 32 rounds, and 8 words give 6 + 6
		// = 12.
		int rounds = 6 + 52 / (last + 1);
		while (0 < rounds--)
		{
			// Each round adds the fixed delta to sum, wrapping in uint, and takes e from bits 2
			// and 3 of sum to pick this round's key words.
			sum += 0x9e3779b9;
			uint e = ((sum) >> 2) & 3;
			// Each word is updated from its already-updated left neighbour z and its
			// not-yet-updated right neighbour y. The last word wraps round to v[0], which has
			// already changed in this round.
			for (int p = 0; p < last; p++)
			{
				y = v[p + 1];
				v[p] = newValue = v[p] + Mix(sum, y, z, p, e, key);
				z = newValue;
			}
			y = v[0];
			v[last] = newValue = v[last] + Mix(sum, y, z, last, e, key);
			z = newValue;
		}
	}
	private static uint[] ToUInt32Array(byte[] data, int offset, int count, uint[] v, int start)
	{
		if (offset + count > data.Length)
		{
			throw new ArgumentException();
		}

		int wordCount = count / 4;
		if (start + wordCount > v.Length)
		{
			throw new ArgumentException();
		}

		for (int i = offset + count, j = offset; j < i; j += 4)
		{
			// Little-endian packing: bytes 01 02 03 04 become 0x04030201.
			v[start + (j - offset) / 4] = (uint)data[j] | (((uint)data[j + 1]) << 8) | (((uint)data[j + 2]) << 16) | (((uint)data[j + 3]) << 24);
		}
		return v;
	}
	private static void ToByteArray(uint[] values, int offset, int count, byte[] data, int start)
	{
		if (offset + count > values.Length)
		{
			throw new ArgumentException();
		}

		int byteCount = count * 4;
		if (start + byteCount > data.Length)
		{
			throw new ArgumentException();
		}

		// Reverses ToUInt32Array, writing each word back low byte first, starting at index start.
		for (int i = start + byteCount, j = start; j < i; j += 4)
		{
			uint value = values[(j - start) / 4 + offset];

			data[j] = (byte)value;
			data[j + 1] = (byte)(value >> 8);
			data[j + 2] = (byte)(value >> 16);
			data[j + 3] = (byte)(value >> 24);
		}
	}
}

#endregion

internal static class ArrayComparer
{

	public static bool ArraysEqual(int[] first, int[] second)
	{
		// Reference equality covers the same array and two nulls; a single null is unequal to
		// anything else.
		if (first == second)
		{
			return true;
		}
		if (first == null || second == null)
		{
			return false;
		}

		if (first.Length != second.Length)
		{
			return false;
		}

		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}
}
