/*
 * Indexes an array of texture descriptions by name. Each full name maps to its array position, and
 * each base name (the part before a trailing space and number) maps to its frames sorted by frame
 * number. The constructor fills both tables once in array order. Names are uppercased on insert
 * and lookup, so matching ignores case.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text; // for StringBuilder
using System;
// Stores information about each frame of animation
public class TextureMgr
{
	private TextureDesc [] textureDescriptionArray;
	
	// Each texture name maps to an index.
	private Dictionary<string, int> nameToTextureDescriptionIndex;

	/// <summary>
	/// Maps a base name to its frame-number-to-array-index table, kept sorted by frame number.
	/// </summary>
	private Dictionary<string,SortedDictionary<int,int>> nameToSortedFrameDictionary;

	public TextureMgr(TextureDesc[] textureDescriptions)
	{
		nameToTextureDescriptionIndex = new Dictionary<string, int>();
		nameToSortedFrameDictionary = new Dictionary<string, SortedDictionary<int,int>>();
		this.textureDescriptionArray = textureDescriptions;

		int ii = 0;
		foreach(TextureDesc tDesc in textureDescriptions)
		{
			Add(tDesc, ii++);
		}
	}

	/// <summary>
	/// Returns the live table, not a copy.
	/// </summary>
	public Dictionary<string, SortedDictionary<int, int>> GetTextureDictionary()
	{
		return nameToSortedFrameDictionary;
	}

	public int TextureCount()
	{
		return textureDescriptionArray.Length;
	}

	public int GetWidth(int idx)
	{
		CAssert.Assert(idx >= 0 && idx < textureDescriptionArray.Length, "Texture index out of range!");
		// The float dimension is truncated toward zero.
		return  (int) textureDescriptionArray[idx].Dimension.x;
	}
	public int GetHeight(int idx)
	{
		CAssert.Assert(idx >= 0 && idx < textureDescriptionArray.Length, "Texture index out of range!");
		return (int) textureDescriptionArray[idx].Dimension.y;
	}

	public int LookupIndex(string name)
	{
		name = name.ToUpper();
		CAssert.Assert(nameToTextureDescriptionIndex.ContainsKey(name), "ERROR - cannot find texture named <" + name + ">.");
		return nameToTextureDescriptionIndex[name];
	}

	/// <summary>
	/// A frame name works as well as a base name: "RUN 3" and "RUN" both give all RUN frames. With
	/// "RUN 3" at index 7 and "RUN 1" at index 2, the result is {2, 7}. An unknown base name throws
	/// KeyNotFoundException.
	/// </summary>
	public int [] GetFrames(string name)
	{
		name = name.ToUpper();

		string baseName = string.Empty;
		int frameNumber = 0;

		GetBaseNameAndFrameNumber(name, ref baseName, out frameNumber);
		SortedDictionary<int, int> frameNumberTable = nameToSortedFrameDictionary[baseName];
		SortedDictionary<int,int>.ValueCollection valCol = frameNumberTable.Values;

		int [] frames = new int[valCol.Count];
		int i =0;
		foreach (int val in valCol) {
			frames[i++] = val;
		}

		return frames;
	}

	public bool NameExists(string name)
	{
		return nameToTextureDescriptionIndex.ContainsKey(name.ToUpper());
	}

	/// <summary>
	/// Splits a trailing all-digit word off the name, so "WALK 12" gives base "WALK" and frame 12.
	/// If no space follows the first character, or the name ends in a space or a non-digit word
	/// such as "WALK X", the whole uppercased name is the base and the frame is 0. A digit string
	/// too large for int makes Convert.ToInt32 throw OverflowException.
	/// </summary>
	private void GetBaseNameAndFrameNumber(string name, ref string baseName, out int frameNumber)
	{
		frameNumber = 0;
		baseName = name.ToUpper();


		int lastIndexOfSpaceChar = name.LastIndexOf(' ');
		if(lastIndexOfSpaceChar > 0)
		{
			bool isNumber = lastIndexOfSpaceChar < name.Length - 1;
			for(int i = lastIndexOfSpaceChar+1; i < name.Length && isNumber; i++)
			{
				if(name[i] < '0' || name[i] > '9')
				{
					isNumber = false;
				}
			}
			if(isNumber)
			{
				baseName = name.Substring(0,lastIndexOfSpaceChar).ToUpper();
				string theFrameNumber = name.Substring(lastIndexOfSpaceChar+1);
				frameNumber = Convert.ToInt32(theFrameNumber,10);
			}
		}
	}

	private void Add(TextureDesc texD, int index)
	{
		string baseName = string.Empty;
		int frameIndex = 0;
		string textureName = texD.TextureName;

		GetBaseNameAndFrameNumber(textureName, ref baseName, out frameIndex);

		// Names are compared uppercased, so a later duplicate that differs only in case is ignored
		// and the first index stays.
		if(!NameExists(textureName))
		{
			nameToTextureDescriptionIndex[textureName.ToUpper()] = index;

			SortedDictionary<int, int> renderSortedDictionary = new SortedDictionary<int, int>();
			if(!nameToSortedFrameDictionary.ContainsKey(baseName))
			{
				nameToSortedFrameDictionary[baseName] = renderSortedDictionary;
			} else {
				renderSortedDictionary = nameToSortedFrameDictionary[baseName];
			}
			// A later name with the same base and frame number, such as "RUN 01" after "RUN 1",
			// replaces the earlier index here, while both keep their own name entries.
			renderSortedDictionary[frameIndex] = index;
		}
	}



}
