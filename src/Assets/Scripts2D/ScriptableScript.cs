/*
 * Holds texture and animation description arrays plus atlas materials as an asset, and finds a
 * texture description by exact name with a linear scan.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScriptableScript : ScriptableObject
{
	public Dictionary<string, TextureDesc> textureD;
	public TextureDesc[] textureDescriptionArray;
	public AnimDesc[] animDescriptionArray;

	public Material atlasMaterial;
	public Material[] atlasTextureFormatToMaterial;
	
	public bool FindTexture(string texName)
	{
		int index = 0;
		return FindTexture(texName, out index);
	}
	
	/// <summary>
	/// The first exact match wins, and index stays -1 when no name matches.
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
	
}
