using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Reads an MNG animation: the MHDR chunk's ticks per second is its frame rate, and each PNG embedded in it (its
/// IHDR chunk through its IEND chunk) is a frame, handed out by ToStream as a PNG file of its own.
/// </summary>
public class CMngLoader
{
	static readonly byte[]	cMngSignature	= { 0x8A, 0x4D, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
	static readonly byte[]	cPngSignature	= { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

	List<byte[]>	frames			= new List<byte[]>();
	int				ticksPerSecond;

	public int NumFrames
	{
		get { return frames.Count; }
	}

	public int FramesPerSecond
	{
		get { return ticksPerSecond; }
	}

	public void Load(Stream stream)
	{
		BinaryReader reader = new BinaryReader(stream);
		byte[] signature = reader.ReadBytes(cMngSignature.Length);
		for (int i = 0; i < cMngSignature.Length; i++)
		{
			if (signature.Length != cMngSignature.Length || signature[i] != cMngSignature[i])
			{
				throw new InvalidDataException("Not an MNG stream");
			}
		}

		frames.Clear();
		MemoryStream frame = null;
		while (stream.Position + 12 <= stream.Length)
		{
			byte[] lengthBytes = reader.ReadBytes(4);
			int length = (lengthBytes[0] << 24) | (lengthBytes[1] << 16) | (lengthBytes[2] << 8) | lengthBytes[3];
			byte[] type = reader.ReadBytes(4);
			byte[] data = reader.ReadBytes(length);
			byte[] crc = reader.ReadBytes(4);
			string name = Encoding.ASCII.GetString(type);

			if (name == "MHDR")
			{
				ticksPerSecond = (data[8] << 24) | (data[9] << 16) | (data[10] << 8) | data[11];
			}
			else if (name == "MEND")
			{
				break;
			}
			if (name == "IHDR")
			{
				frame = new MemoryStream();
				frame.Write(cPngSignature, 0, cPngSignature.Length);
			}
			if (frame != null)
			{
				frame.Write(lengthBytes, 0, 4);
				frame.Write(type, 0, 4);
				frame.Write(data, 0, data.Length);
				frame.Write(crc, 0, 4);
				if (name == "IEND")
				{
					frames.Add(frame.ToArray());
					frame = null;
				}
			}
		}
	}

	// A PNG stream of the frame; its buffer holds exactly the PNG file.
	public MemoryStream ToStream(int frame)
	{
		byte[] png = frames[frame];
		MemoryStream ms = new MemoryStream(png.Length);
		ms.Write(png, 0, png.Length);
		ms.Position = 0;
		return ms;
	}
}
