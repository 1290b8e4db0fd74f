/*
 * Adapts an IBufferProcessor to ITransform by forwarding each call to it. Block and final
 * transforms go straight through, and the buffered length reports the processor's digest size.
 * Disposal resets the processor instead of releasing it, so the processor can still be used
 * afterwards. CanRead always reports true.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;

internal sealed class CryptoStreamAdapter : ITransform
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly IBufferProcessor processor;

	public CryptoStreamAdapter(IBufferProcessor processor)
	{
		this.processor = processor;
	}

	public override void Dispose()
	{
		processor.Reset();
	}

	[SpecialName]
	public override bool CanRead()
	{
		return true;
	}

	[SpecialName]
	public override int BufferedLength()
	{
		return processor.GetDigestSize();
	}

	public override int TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
	{
		return processor.TransformWithOutput(input, inputOffset, count, output, outputOffset);
	}

	public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int count)
	{
		return processor.Finish(input, inputOffset, count);
	}
}
