/*
 * Declares the abstract stream surface that subclasses implement: capability checks, length and
 * position, seeking, flushing, resizing, and block reads and writes. All of these are methods
 * rather than properties.
 */
using System;
using System.Drawing.Imaging;
using System.Media;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Xml.Schema;

internal abstract partial class SeekableStream : IDisposable
{
	public abstract bool CanRead();

	public abstract bool CanWrite();

	public abstract bool CanSeek();

	public abstract long Length();

	public abstract long Position();

	public abstract void SetPosition(long position);

	public abstract void Flush();

	public abstract long Seek(long offset, int origin);

	public abstract void SetLength(long length);

	public abstract int Read(byte[] buffer, int offset, int count);

	public abstract void Write(byte[] buffer, int offset, int count);

	/// <summary>
	/// Dispose only forwards to asw, so a using block on any subclass ends by calling asw.
	/// </summary>
	public void Dispose()
	{
		asw();
	}
}
