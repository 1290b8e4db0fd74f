/*
 * Adapts an ICryptoTransform to the ITransform base by forwarding each member unchanged, so block
 * size, reuse and results all come from the wrapped transform.
 */
using System.Diagnostics;
using System.Security.Cryptography;

internal sealed class TransformWrapper : ITransform
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ICryptoTransform transform;

    /// <summary>
    /// The wrapper takes ownership of the transform, since Dispose disposes it.
    /// </summary>
    public TransformWrapper(ICryptoTransform hasher) { transform = hasher; }

    public override void Dispose() { transform.Dispose(); }

    public override bool CanReuseTransform { get { return transform.CanReuseTransform; } }

    public override int InputBlockSize { get { return transform.InputBlockSize; } }

    public override int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) { return transform.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset); }

    public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) { return transform.TransformFinalBlock(inputBuffer, inputOffset, inputCount); }
}
