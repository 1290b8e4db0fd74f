/*
 * Derives a 64-bit seed from this assembly's public key token, simple name and two metadata
 * tokens, and XORs buffers in place with a repeating 8-byte key taken from that seed. Both entry
 * points first check that the calling assembly, and a frame further up the stack, belong to this
 * assembly. If the check fails they return 0 or leave the buffer unchanged. The seed is built
 * under a lock on seedHolder and reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class IntegrityGuard
{
	private static SeedHolder seedHolder = new SeedHolder();

	/// <summary>
	/// NoInlining keeps each guarded method as its own stack frame, which GetCallingAssembly and
	/// the fixed frame depth in IsCalledFromOwnAssembly depend on.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static long ComputeSeed()
	{
		if (!Assembly.GetCallingAssembly().Equals(typeof(IntegrityGuard).Assembly)
			|| !VerifyCaller())
		{ // Повреждена integrity сборки
			return 0;
		}

		var bytes = new List<byte>();

		long seed = 0;

		lock (seedHolder)
		{
			seed = seedHolder.zx();

			// A seed of 0 is treated as not yet computed, so it is rebuilt here and stored.
			if (seed == 0)
			{
				Assembly assembly = Assembly.GetExecutingAssembly();

				AssemblyName assemblyName;
				try
				{
					assemblyName = assembly.GetName();
				}
				catch
				{
					assemblyName = new AssemblyName(assembly.FullName);
				}

				byte[] publicKeyToken = assemblyName.GetPublicKeyToken();
				// An empty token is treated like a missing one and adds no bytes.
				if (publicKeyToken != null && publicKeyToken.Length == 0)
				{
					publicKeyToken = null;
				}

				if (publicKeyToken != null)
				{
					bytes.AddRange(publicKeyToken);
				}

				bytes.AddRange(Encoding.Unicode.GetBytes(assemblyName.Name));

				int guardToken = GetMetadataToken(typeof(IntegrityGuard));
				int moduleToken = ModuleInfo.zu();

				// Interleaves bytes of the two tokens in a fixed order; a different order gives a
				// different seed.
				bytes.Add((byte)(guardToken >> 24));
				bytes.Add((byte)(moduleToken >> 24));
				bytes.Add((byte)(guardToken));
				bytes.Add((byte)(moduleToken >> 8));
				bytes.Add((byte)(guardToken >> 8));
				bytes.Add((byte)(moduleToken));
				bytes.Add((byte)(guardToken >> 16));
				bytes.Add((byte)(moduleToken >> 16));

				int count = bytes.Count;
				ulong hash = 0; // uint64 hash

				// Shift-add-xor hash over every byte, with each input byte zeroed once consumed,
				// followed by a final mixing pass; ulong arithmetic wraps in the default unchecked
				// context.
				for (int i = 0; i != count; ++i)
				{
					hash = hash + bytes[i];
					hash = hash + (hash << 20);
					hash = hash ^ (hash >> 12);

					bytes[i] = 0;
				}

				hash = hash + (hash << 6);
				hash = hash ^ (hash >> 22);
				hash = hash + (hash << 30);

				seed = (long)hash;

				// The fixed constant is XORed into the hash before the result is cached.
				seed ^= -4902844735579101963L;

				seedHolder.zx(seed);
			}
		}

		return seed;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void XorWithSeed(byte[] content)
	{
		if (!Assembly.GetCallingAssembly().Equals(typeof(IntegrityGuard).Assembly)
			|| !VerifyCaller())
		{ // Повреждена integrity сборки
			return;
		}

		long seed = ComputeSeed();
		byte[] key = new byte[8];

		// Key bytes take the seed's bytes in a fixed permuted order. Content byte i is XORed with
		// (key[i & 7] + i) truncated to a byte, e.g. i = 9 uses key[1] + 9. Applying the method
		// twice with the same seed restores the data.
		key[0] = (byte)(seed);
		key[1] = (byte)(seed >> 40);
		key[2] = (byte)(seed >> 56);
		key[3] = (byte)(seed >> 48);
		key[4] = (byte)(seed >> 32);
		key[5] = (byte)(seed >> 24);
		key[6] = (byte)(seed >> 16);
		key[7] = (byte)(seed >> 8);

		int length = content.Length;

		for (int i = 0; i != length; ++i)
		{
			content[i] ^= (byte)(key[i & 7] + i);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool VerifyCaller()
	{
		if (!IsCalledFromOwnAssembly())
		{
			return false;
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsCalledFromOwnAssembly()
	{
		StackTrace stackTrace = new StackTrace();
		// Counting from here, frame 3 is the caller of the guarded public method: this method,
		// then VerifyCaller, then the public method, then its caller. That caller must be declared
		// in this assembly. A frame declared on RuntimeMethodHandle, or one with no declaring
		// type, fails the check.
		StackFrame frame = stackTrace.GetFrame(3);
		MethodBase method = frame == null ? null : frame.GetMethod();

		Type declaringType = method == null ? null : method.DeclaringType;
		if (declaringType == typeof(RuntimeMethodHandle))
		{
			return false;
		}
		if (declaringType == null)
		{
			return false;
		}
		if (!declaringType.Assembly.Equals(typeof(IntegrityGuard).Assembly))
		{
			return false;
		}

		return true;
	}

	private static int GetMetadataToken(Type type)
	{
		return type.MetadataToken;
	}

	private sealed partial class SeedHolder
	{
		private int zv;
		private int zw;

		internal SeedHolder() { zx(0L); }
	}

	private sealed class HashCalculator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputeHash()
		{
			// Combines the metadata tokens of HashCalculator, AssemblyInfo, ModuleInfo and
			// TypeInfo with a fixed constant and AssemblyInfo.zs() through HashMath helpers into
			// one int.
			return HashMath.zz(GetMetadataToken(typeof(HashCalculator)),
				HashMath.aab(HashMath.aaa(GetMetadataToken(typeof(AssemblyInfo)), GetMetadataToken(typeof(ModuleInfo))),
					HashMath.aab(GetMetadataToken(typeof(TypeInfo)) ^ -707751217, AssemblyInfo.zs())));
		}
	}
}
