/*
 * Stores texture and animation descriptions with material and atlas references as an asset, looks
 * them up by name, groups animations by the part of the name before the first underscore, and
 * packs textures into 4096-square atlases. AtlasTextures buckets the textures by pixel format and
 * hands each bucket to CreateAtlases. CreateAtlases asks GetOptimalPackCount how many leading
 * textures fit one atlas, and GetOptimalPackCount probes PackFits with shrinking counts. Packed
 * textures are removed from the bucket until the bucket is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteDatabase : ScriptableObject 
{
	public static string sTwoDAssetPath = "Assets/2D";
	public static string sAnimationPath = "Assets/2D/Animation";
	public static string s2DMaterialPath = "Assets/2D/Materials";
	
	public static string sTwoDMaterialName = "2DMaterial.mat";
	public static string sTwoDMaterialTransparentName = "2DMaterialTrans.mat";
	public static string SpriteDatabasePathName = "Assets/Resources/TextureDescription.asset";
	public static string sResourcesPath = "Assets/Resources";
	
	public Dictionary<string, TextureDesc> textureD;
	public TextureDesc[] textureDescriptionArray;
	public AnimDesc[] animDescriptionArray;
	
	public Material twoDMaterial;
	public Material twoDMaterialTransparent;

	
	public static string sAtlasPath = "Assets/Atlases";
	public static string sAtlasBaseName = "Atlas";
	public static string sAtlasMaterialBaseName = "Atlas";
	public Texture[] atlasArray;
	
	
	
	public bool FindTexture(string texName)
	{
		int index = 0;
		return FindTexture(texName, out index);
	}
	
	/// <summary>
	/// The first exact, case-sensitive match wins, and index stays -1 when nothing matches.
	/// </summary>
	public bool FindTexture(string texName, out int index)
	{
		index = -1;
		bool found = false;
		
		for (int i = 0; i < textureDescriptionArray.Length; i++) 
		{
			if (textureDescriptionArray[i].TextureName == texName)
			{
				found = true; 
				index = i;
				break;
			}
		}
		
		return found;
	}
	
	/// <summary>
	/// Only the argument is upper-cased, so a stored name must already be upper case to match;
	/// returns null when no name matches.
	/// </summary>
	public AnimDesc GetAnimDesc(string imageName)
	{
		
		imageName = imageName.ToUpper();
		for (int i = 0; i < animDescriptionArray.Length; i++)
		{
			if (animDescriptionArray[i].name == imageName)
			{
				return animDescriptionArray[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// If baseName contains an underscore, every entry whose part before the first underscore
	/// equals that prefix is returned, so HERO_RUN yields HERO, HERO_IDLE and HERO_RUN. Without an
	/// underscore, only the first exact match is returned.
	/// </summary>
	public AnimDesc[] GetAnimDescFromBaseName(string baseName)
	{
		string separators = "_";
		char[] delimiters = separators.ToCharArray();
		
		
		List<AnimDesc> rv = new List<AnimDesc>();
		string[] name = baseName.ToUpper().Split(delimiters);
		for (int i = 0; i < animDescriptionArray.Length; i++)
		{
			if (name.Length > 1)
			{
				string[] curNames = animDescriptionArray[i].name.Split(delimiters);
				
				if (curNames[0] == name[0])
				{
					rv.Add(animDescriptionArray[i]);				
				}
			}
			else
			{
				if (animDescriptionArray[i].name == name[0])
				{
					rv.Add(animDescriptionArray[i]);				
					break;
				}
			}
		}
		
		return rv.ToArray();
	}
	
	/// <summary>
	/// Wraps each animation in its own one-element list, in array order.
	/// </summary>
	public List<List<AnimDesc>> GetAnimDescIndividualSet()
	{
		List<List<AnimDesc>> rv = new List<List<AnimDesc>>();
		
		
		bool[] used = new bool[animDescriptionArray.Length];
		for (int i = 0; i < used.Length; i++) 		
		{
			used[i] = false;
		}	
		
		for (int i = 0; i < animDescriptionArray.Length; i++)
		{
			if (!used[i])
			{
				List<AnimDesc> animD = new List<AnimDesc>();
				
				animD.Add(animDescriptionArray[i]);
				used[i] = true;
				rv.Add(animD);
			}
		}	
		
		return rv;
	}
	
	/// <summary>
	/// Groups each underscored name with every later underscored name that shares its prefix, so
	/// char_idle, tree, char_run gives [char_idle, char_run] and [tree]. A name without an
	/// underscore stays alone, and entries already marked are skipped so each appears once.
	/// </summary>
	public List<List<AnimDesc>> GetAnimDescRootSet()
	{
		string separators = "_";
		char[] delimiters = separators.ToCharArray();
		
		
		List<List<AnimDesc>> rv = new List<List<AnimDesc>>();
		
		
		bool[] used = new bool[animDescriptionArray.Length];
		for (int i = 0; i < used.Length; i++) 		
		{
			used[i] = false;
		}	
		
		for (int i = 0; i < animDescriptionArray.Length; i++)
		{
			if (used[i])
				continue;
			List<AnimDesc> animD = new List<AnimDesc>();
			animD.Add(animDescriptionArray[i]);
			used[i] = true;
			
			
			if (animDescriptionArray[i].name.IndexOfAny(delimiters) >= 0)
			{
				string[] curNames = animDescriptionArray[i].name.Split(delimiters); // Split name into two ["char_idle"] = ["char"]["idle"]
				
				for (int j = i+1; j < animDescriptionArray.Length; j++)
				{
					string[] potnames = animDescriptionArray[j].name.Split(delimiters);

					if (potnames.Length > 1 && curNames[0] == potnames[0])
					{
						animD.Add(animDescriptionArray[j]);				
						used[j] = true;
					}
				}
			}
			
			rv.Add(animD);
		}	
		
		return rv;
	}
	
	
	/// <summary>
	/// Each description's texture must be a Texture2D, because its format is read through the cast;
	/// formats are collected in first-seen order.
	/// </summary>
	public Dictionary<TextureFormat, Texture2D[]> AtlasTextures()
	{		
		List<TextureFormat> texFormat = new List<TextureFormat>();
		foreach (TextureDesc texD in textureDescriptionArray)
		{
			Texture2D tex = texD.texture as Texture2D;
			TextureFormat format = tex.format;
			
			if (!texFormat.Contains(format))
			{
				texFormat.Add(format);
			}
		}
		
		
		Dictionary<TextureFormat, List<TextureDesc>> textureDict = new Dictionary<TextureFormat, List<TextureDesc>>();
		foreach (TextureFormat tf in texFormat)
		{
			textureDict.Add(tf, new List<TextureDesc>());
			foreach (TextureDesc texD in textureDescriptionArray)
			{
				Texture2D tex = texD.texture as Texture2D;
				TextureFormat format = tex.format;
				
				if (format == tf)
					textureDict[format].Add(texD);
			}
		}
	
	
		Dictionary<TextureFormat, Texture2D[]> rv = new Dictionary<TextureFormat, Texture2D[]>();
		foreach ( KeyValuePair<TextureFormat, List<TextureDesc>> pair in textureDict )
		{
			// CreateAtlases consumes each bucket list by removing the entries it packs.
			rv.Add(pair.Key, CreateAtlases(pair.Key, pair.Value));
		}
		
		// texFormat and textureDict align
		
		return rv;
	}
	
	Texture2D[] CreateAtlases(TextureFormat texFormat, List<TextureDesc> textureList)
	{
		List<Texture2D> rv = new List<Texture2D>();
		
		int padding;
		// Only DXT1 and DXT5 get 4 pixels of padding; every other format packs with none.
		switch (texFormat)
		{
		case TextureFormat.Alpha8:
		case TextureFormat.RGB24:
		case TextureFormat.RGBA32:
		case TextureFormat.ARGB32:
		case TextureFormat.RGB565:
			padding=0;
			break;


		default:
			padding=0;
			break;
			

		case TextureFormat.DXT1:
		case TextureFormat.DXT5:
			padding=4;
			break;
		}
		
		
		
		// The loop stops after at most 17 atlases per format, and it ends sooner as soon as the
		// bucket is empty.
		int atlasCount=16;
		do
		{		
			Texture2D atlas = new Texture2D(4096, 4096, texFormat, false);
			
			int endIndex = GetOptimalPackCount(textureList, atlas, padding, 1, textureList.Count);
	
			List<Texture2D> toPackList = new List<Texture2D>();
			for (int i = 0; i < endIndex; i++)
			{
				toPackList.Add(textureList[i].texture as Texture2D);
			}
			
			Debug.Log("Packing " + endIndex + " textures to atlas." + texFormat.ToString());
			// The packed rectangles are not kept; only the atlas texture itself goes into the
			// result.
			Rect[] quadrantArray = atlas.PackTextures(toPackList.ToArray(),padding, atlas.width);		
			
			
			
			rv.Add(atlas);
			// Drops the packed prefix so the next pass starts on the textures that remain.
			textureList.RemoveRange(0, endIndex);
			
			if (textureList.Count <= 0)
				break;
		} while(atlasCount-->0);
		
		return rv.ToArray();
		
		
		
		
	}
	
	/// <summary>
	/// Packs the first startIndex textures and accepts the fit only when the first packed
	/// rectangle, scaled from 0–1 atlas coordinates to pixels, is within one pixel of the first
	/// description's dimension, meaning PackTextures did not scale the set down.
	/// </summary>
	bool PackFits(List<TextureDesc> texDList, Texture2D atlas, int padding, int startIndex)
	{
		List<Texture2D> toPackList = new List<Texture2D>();
		// Entries whose texture is not a Texture2D are left out of the trial pack.
		for (int j = 0; j < startIndex; j++)
		{
			Texture2D tex = texDList[j].texture as Texture2D;
			if (tex)
			{
				toPackList.Add(texDList[j].texture as Texture2D);
			}
		}


		Rect[] quadrantArray = atlas.PackTextures(toPackList.ToArray(), padding, 4096);
		if (quadrantArray.Length == 0)
			return false;
		
		float width = quadrantArray[0].width * atlas.width;
		float height = quadrantArray[0].height * atlas.height;
		
		
		Debug.Log("w/h/texDx/texDy = " + width + "," + height + "," + texDList[0].dimension.x + "," + texDList[0].dimension.y
			+ " ==== toPackList.Count = " + toPackList.Count);
		
		if (   Mathf.Abs(width - texDList[0].dimension.x) < 1.0f
			&& Mathf.Abs(height - texDList[0].dimension.y) < 1.0f)
		{
			return true;	
		}
		return false;
	}

	
	/// <summary>
	/// Tries counts from endIndex downward and returns the first one PackFits accepts, or 0 if none
	/// fits. The step is endIndex/16 with a minimum of 1, so 40 textures try 40, 38, …, 2 and 10
	/// textures try every count.
	/// </summary>
	int GetOptimalPackCount(List<TextureDesc> texDList, Texture2D atlas, int padding, int startIndex, int endIndex)
	{
		int rv = 0;
		
		int DECREMENT_STEP = endIndex/16;
		if (DECREMENT_STEP <= 0)
			DECREMENT_STEP = 1;
		
		for (int i = endIndex; i > 0; i-=DECREMENT_STEP)
		{
			Debug.Log("i = "+ i + " Atlas " + atlas.name + " w/h = " + atlas.width + "," + atlas.height);
			if (PackFits(texDList, atlas, padding, i))
			{
				rv = i;
				Debug.Log("rv = " + rv + " fits");
				break;
			}
		}
		
		return rv;
	}

}
