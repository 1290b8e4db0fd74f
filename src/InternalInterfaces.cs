using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

using QuataVik.FlexibleTreeView.Drawing;
using QuataVik.FlexibleTreeView.Nodes;

internal interface INodeMetrics
{
	ObjectBounds GetObjectBounds(Node node, int index);

	ObjectBounds GetObjectBounds(Node node);

	int GetNodeHeight(int index);

	int GetNodeHeight(int index, bool recalculate);

	void Clear();

	void ScrollToNode(int index);

	void SetNodeIndent(int index, int indent);
}

internal interface IKeyValueWriter
{
	void WriteValue(string key, string value);
}

internal interface ITextCodec
{
	string Encode(string text);

	string Decode(string text);

	string Escape(string text);
}

internal interface ICryptoTransformer
{
	int GetInputBlockSize();

	int GetOutputBlockSize();

	int TransformBlock(byte[] input, int inputOffset, int inputLength, byte[] output, int outputOffset, RandomNumberGenerator random);
}

internal interface IByteBuffer : IDisposable
{
	int Length();

	void ReadByte(int index, out byte value);

	void WriteByte(int index, ref byte value);

	void Flush();

	IByteBuffer Clone();
}

internal interface IBufferInfo
{
	int GetSize();

	byte[] GetBytes();

	long GetTotalLength();
}

internal interface IUntypedEnumerator
{
	bool MoveNext();

	object Current();

	void Reset();
}

internal interface IDisposableLike
{
	void Dispose();
}

internal interface ITypedEnumerator<T> : IUntypedEnumerator, IDisposableLike
{
	new T Current();
}

internal interface IUntypedEnumerable
{
	IUntypedEnumerator CreateEnumerator();
}

internal interface ITypedEnumerable<T> : IUntypedEnumerable
{
	ITypedEnumerator<T> GetEnumerator();
}

internal interface IColorPalette
{
	Color GetColor(int index);

	void SetColor(int index, Color color);

	void OnColorChanged(int index);
}

internal interface IBitFlags
{
	[IndexerName("Bit")]
	bool this[ulong flag] { get; set; }
}

#if OBFUSCATOR_RUNTIME // the obfuscator's runtime: nothing of the control calls it (see README)
internal interface IBufferProcessor
{
	string GetName();

	void Configure(bool forEncryption, CipherParameters parameters);

	int GetDigestSize();

	int Transform(int length);

	int Finish(int length);

	byte[] Transform(byte[] input);

	byte[] Transform(byte[] input, int offset, int length);

	int Transform(byte[] input, byte[] output, int outputOffset);

	int TransformWithOutput(byte[] input, int offset, int length, byte[] output, int outputOffset);

	byte[] GetHash();

	byte[] Finish(byte[] input);

	byte[] Finish(byte[] input, int offset, int length);

	int Transform(byte[] output, int outputOffset);

	int Finish(byte[] input, byte[] output, int outputOffset);

	int FinishWithOutput(byte[] input, int offset, int length, byte[] output, int outputOffset);

	void Reset();
}

internal interface IBlockCipher
{
	string GetName();

	void SetMode(bool forEncryption, CipherParameters parameters);

	int GetBlockSize();

	bool IsReady();

	int Update(byte[] input, int inputOffset, byte[] output, int outputOffset);

	void Reset();
}
#endif

internal interface IStreamWriter
{
	void Flush();

	string GetTag();

	int Write(byte[] data, int length);

	int Write(byte[] data);
}
