/*
 * Pairs an unsigned sequence number with a DateTime timestamp, each read and written through a
 * same-named method pair.
 */
using System;

internal sealed class TimedSequence
{
    private uint sequence;
    private DateTime timestamp;

    public uint Sequence() { return sequence; }

    public void Sequence(uint value) { sequence = value; }

    public DateTime Timestamp() { return timestamp; }

    public void Timestamp(DateTime value) { timestamp = value; }
}
