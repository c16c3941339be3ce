using System;

/// <summary>
/// Three-seed combined Tausworthe generator (L'Ecuyer's taus88). The three seeds are the whole state, so a sequence
/// continues exactly from saved Seeds.
/// </summary>
public class CALRERARandom
{
	private uint[]		seeds	= new uint[3];

	public CALRERARandom()
	{
		ulong	ticks	= (ulong)DateTime.UtcNow.Ticks;
		InitSeeds((uint)ticks, (uint)(ticks >> 32) ^ 0x9E3779B9u, (uint)Environment.TickCount ^ 0x85EBCA6Bu);
	}

	public uint[] Seeds
	{
		get { return seeds; }
	}

	/// <summary>
	/// Each component needs a seed above its minimum (2, 8 and 16).
	/// </summary>
	public void InitSeeds(uint one, uint two, uint three)
	{
		seeds[0]	= one < 2 ? one + 2 : one;
		seeds[1]	= two < 8 ? two + 8 : two;
		seeds[2]	= three < 16 ? three + 16 : three;
	}

	/// <summary>
	/// The same string always gives the same seeds (three FNV-1a hashes of it with different offsets).
	/// </summary>
	public void InitSeedsFromString(string seedString)
	{
		uint[]	hashes	= { 2166136261u, 0x811C9DC5u ^ 0x5BD1E995u, 0x811C9DC5u ^ 0xC2B2AE35u };
		for (int h = 0; h < hashes.Length; ++h)
		{
			foreach (char c in seedString)
			{
				hashes[h]	= (hashes[h] ^ c) * 16777619u;
			}
		}
		InitSeeds(hashes[0], hashes[1], hashes[2]);
	}

	public uint GetRand()
	{
		uint	b;
		b			= ((seeds[0] << 13) ^ seeds[0]) >> 19;
		seeds[0]	= ((seeds[0] & 0xFFFFFFFEu) << 12) ^ b;
		b			= ((seeds[1] << 2) ^ seeds[1]) >> 25;
		seeds[1]	= ((seeds[1] & 0xFFFFFFF8u) << 4) ^ b;
		b			= ((seeds[2] << 3) ^ seeds[2]) >> 11;
		seeds[2]	= ((seeds[2] & 0xFFFFFFF0u) << 17) ^ b;
		return seeds[0] ^ seeds[1] ^ seeds[2];
	}

	/// <summary>
	/// A uniform value with low &lt;= r &lt; high (low when the range is empty).
	/// </summary>
	public int Range(int low, int high)
	{
		if (high <= low)
		{
			return low;
		}

		ulong	span	= (ulong)((long)high - low);
		ulong	limit	= (0x100000000ul / span) * span;
		ulong	r;
		do
		{
			r	= GetRand();
		} while (r >= limit);

		return (int)(low + (long)(r % span));
	}
}
