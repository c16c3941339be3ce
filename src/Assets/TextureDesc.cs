/*
 * Holds serializable per-frame sprite data. TextureDesc describes one texture or atlas region with
 * its size, UV and cropping rectangles and materials. AnimDesc names an animation as a list of
 * indexes into a TextureDesc array, plus its clips.
 */
using UnityEngine;
using System;

[Serializable]
public class TextureDesc : IComparable<TextureDesc>
{
	public string textureName;
	public Vector2 dimension;
	public Rect uvRect;
	/// <summary>
	/// UV rectangle within the atlas texture, used instead of uvRect whenever atlasMaterial is set.
	/// </summary>
	public Rect atlastUvRect;
	/// <summary>
	/// Region of the frame that is actually drawn, in pixels from the frame's lower-left corner; it
	/// defaults to zero size.
	/// </summary>
	public Rect croppingRect;
	public Texture texture;
	public Material material;
	public Material atlasMaterial = null;

	/// <summary>
	/// Private and not marked SerializeField, so Unity does not save it with the public fields.
	/// </summary>
	private int atlasID;

	public TextureDesc()
	{
		dimension = new Vector2();
		croppingRect = Rect.MinMaxRect(0, 0, 0, 0);
		texture = null;
		textureName = string.Empty;
		material = null;
	}

	/// <summary>
	/// Rect and Vector2 fields are copied, while Texture and Material references are shared with
	/// the source.
	/// </summary>
	public TextureDesc ShallowCopy()
	{
		return this.MemberwiseClone () as TextureDesc;
	}

	// Sorts from greatest to least
	public int CompareTo(TextureDesc other)
	{
		// Compares by area so sorting puts larger textures first: 64x32 (2048) comes before 32x32
		// (1024). Equal areas compare as 0.
		if(Dimension.x*Dimension.y > other.Dimension.x*other.Dimension.y)
		{
			return -1;
		} else if(Dimension.x*Dimension.y < other.Dimension.x*other.Dimension.y)
		{
			return 1;
		}
		return 0;
	}
	
	#region Properties
	// get and set functions should be used for stuff that changes
	// during the game. If the variable
	// does not change while the game is running, then usually should
	// be just accessed and changed normally.
	public Vector2 Dimension
	{
		get { return dimension; }
		set { dimension = value; }
	}
	public Texture Texture
	{
		get { return texture; }
		set { texture = value; }	}
	public string TextureName
	{
		get { return textureName; }
		set { textureName = value; }
	}
	
	public Rect UvRect
	{
		get { return uvRect; }
		set { uvRect = value; }
	}
	
	public Rect CroppingRect
	{
		get { return croppingRect; }
		set { croppingRect = value; }
	}

	public int AtlasID {
		get { return atlasID; }
		set { atlasID = value; }
	}
	#endregion
}

[Serializable]
public class AnimDesc
{
	public string name;
	/// <summary>
	/// Indexes into a texture description array, in playback order.
	/// </summary>
	public int[] frameIndexes;
	public AnimationClip[] animClips;
	
	public AnimDesc()
	{
		name = string.Empty;
		frameIndexes = null;
		animClips = null;
	}
	
	public AnimDesc(string name, int[] frames)
	{
		this.name = name;
		this.frameIndexes = frames;
		this.animClips = null;
	}
	
	public AnimDesc(string name, int[] frames, AnimationClip [] clips)
	{
		this.name = name;
		this.frameIndexes = frames;
		this.animClips = clips;
	}
	
	public int[] FrameIndexes
	{
		get { return frameIndexes; }
		set { frameIndexes = value; }
	}
	public string Name
	{
		get { return name; }
		set { name = value; }
	}
	
}
