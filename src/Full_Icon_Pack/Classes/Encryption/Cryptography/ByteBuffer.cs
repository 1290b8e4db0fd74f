/*
 * Wraps a byte array as a seekable stream, with bounds and flags set at construction. It can be an
 * empty growable buffer of a given capacity, or a view over a caller's array that may be made
 * read-only. The caller's array is held by reference, not copied, so writes made on either side
 * are seen by the other. Every constructor marks the buffer open.
 */
using System;
using System.Diagnostics;

/// <summary>
/// A stream over a byte array.
/// </summary>
internal sealed class ByteBuffer : SeekableStream, IDisposable
{
    /// <summary>
    /// DebuggerBrowsable Never hides these fields from the debugger's variable windows.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] buffer;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int origin;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int position;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int length;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int capacity;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool expandable;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool writable;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isOpen;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool exposable;

    public ByteBuffer(int initialCapacity)
    {
        if (initialCapacity < 0)
            throw new ArgumentOutOfRangeException();

        // length stays 0, so the stream starts empty with the whole array as spare capacity; only
        // this constructor sets expandable to true.
        buffer = new byte[initialCapacity];
        capacity = initialCapacity;
        expandable = true;
        writable = true;
        origin = 0;
        isOpen = true;
    }

    public ByteBuffer(byte[] data, bool canWrite)
    {
        if (data == null)
            throw new ArgumentNullException();

        buffer = data;
        // expandable is left false and position starts at 0.
        length = capacity = data.Length;
        writable = canWrite;
        origin = 0;
        isOpen = true;
    }

    public ByteBuffer(byte[] data, int index, int count, bool canWrite)
    {
        if (data == null)
            throw new ArgumentNullException();

        if (index < 0)
            throw new ArgumentOutOfRangeException();

        if (count < 0)
            throw new ArgumentOutOfRangeException();

        if (data.Length - index < count)
            throw new ArgumentException();

        buffer = data;
        origin = position = index;
        // Length and capacity are end offsets into data, not counts: index 4 and count 10 give
        // origin and position 4, and length and capacity 14.
        length = capacity = index + count;
        writable = canWrite;
        expandable = false;
        isOpen = true;
    }
}
