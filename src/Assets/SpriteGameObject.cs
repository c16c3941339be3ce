/*
 * Renders one sprite frame as a four-vertex quad. The vertex positions come from the frame's size
 * and cropping rectangle, and the UVs select the frame's region of its texture or atlas. A
 * SpriteDatabase supplies texture descriptions and animation descriptions. Init or ReInit picks
 * the AnimDesc set for imageName, SetAnimDesc builds the material list, and ChangeCurrentFrame
 * rewrites geometry, UVs and material for a database index. Legacy animation clips drive playback
 * by firing events that call ChangeCurrentFrame with each frame value. The Position property works
 * in a Y-down system by negating Y on the transform, and the origin flags shift the quad relative
 * to the transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

// Specialized sprite class that uses uv texture coords
// to draw the sprite instead of using geometry to create the
// sprite
[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(Animation))]
public class SpriteGameObject : MonoBehaviour, SpriteImageI
{
	/// <summary>
	/// Chooses which point of the width by height box sits at the transform's position. CalcOrigin
	/// turns each value into an offset, and ESIOF_Custom keeps whatever offset was last stored.
	/// </summary>
	public enum ESpriteImageOriginFlags
	{
		ESIOF_UpperLeft,
		ESIOF_UpperCenter,
		ESIOF_UpperRight,
		ESIOF_CenterLeft,
		ESIOF_Center,
		ESIOF_CenterRight,
		ESIOF_LowerLeft,
		ESIOF_LowerCenter,
		ESIOF_LowerRight,
		ESIOF_Custom
	};
	/// <summary>
	/// Name looked up in the database by ReInit; with groupAnimations set it is treated as a base
	/// name for a set of animations.
	/// </summary>
	public string imageName;
	/// <summary>
	/// Only the first entry drives frames, materials and FrameCount; the other entries only
	/// contribute their clips in ReInit.
	/// </summary>
	public AnimDesc[] animDesc;
	public SpriteDatabase spriteDatabase;

	/// <summary>
	/// One material per entry of animDesc[0].frameIndexes, in the same order.
	/// </summary>
	public Material[] materialArr;
	/// <summary>
	/// Applied by Start through ChangeShader; Update clears it after reapplying it in the editor.
	/// </summary>
	public Shader differentShader = null;
	/// <summary>
	/// When set, ChangeCurrentFrame only swaps this material's main texture instead of replacing
	/// the renderer's shared material.
	/// </summary>
	public Material alternateMaterial = null;
	/// <summary>
	/// Pixel size of the current frame, copied from the texture description's dimension by
	/// ChangeCurrentFrame.
	/// </summary>
	public int width, height;
	public Rect cropRect;
	public Rect uvRect;
	public float frameRate;
	/// <summary>
	/// Index into spriteDatabase.textureDescriptionArray rather than a position within the
	/// animation. ChangeCurrentFrame reads it before overwriting it, so it must stay a valid index.
	/// </summary>
	public int curFrame;
	public ESpriteImageOriginFlags flags = ESpriteImageOriginFlags.ESIOF_UpperLeft;
	/// <summary>
	/// Offset added to every quad vertex; CalcOrigin recomputes it from flags except for
	/// ESIOF_Custom.
	/// </summary>
	private Vector3 origin = Vector3.zero;
	public Animation anim;
	/// <summary>
	/// Cache shared by all instances, filled on the first successful GetSpriteDatabase call.
	/// </summary>
	static SpriteDatabase sSpriteDatabase = null;
	
	#region Interface stuff
	private bool loopAnimation;

	
	// This affects whether <imageName> is the beginning of the animation tag
	public bool groupAnimations;
	#region Properties
	/// <summary>
	/// Flips Y both ways so callers work with Y growing downward. For example, setting (10, 20, 0)
	/// stores a local position of (10, -20, 0), and reading it back returns (10, 20, 0).
	/// </summary>
	Vector3 SpriteImageI.Position
	{
		get
		{
			return Vector3.Scale(gameObject.transform.localPosition, new Vector3(1,-1,1));
		}
		set
		{
			value = Vector3.Scale(value, new Vector3(1,-1,1));
			gameObject.transform.localPosition = value;
		}
	}
	int SpriteImageI.Width	{	get	{ return width; }	}
	GameObject SpriteImageI.GameObject {get {return gameObject;} }

	GameObject SpriteImageI.theGameObject { get { return gameObject; } }

	int SpriteImageI.Height {	get	{ return height; }	}
	int SpriteImageI.Frame	{ get { return curFrame; } }
	
	bool SpriteImageI.Visible
	{
		get { return Visible;}
		set { Visible = value; }
	}
	
	// Number of frames in animation
	int SpriteImageI.FrameCount
	{
		// Reads the first AnimDesc, so animDesc must be non-null and non-empty.
		get { return animDesc[0].frameIndexes.Length; }
	}
	
	#endregion
	
	/// <summary>
	/// The delta argument is not passed on; the component's own Update only reapplies a pending
	/// shader in the editor.
	/// </summary>
	void SpriteImageI.Update(float delta)
	{
		Update();
	}
	#endregion
	/// <summary>
	/// Moves along world Z, unlike Position, which works in local space.
	/// </summary>
	public void BumpZ(float val)
	{
		this.transform.position += new Vector3(0,0,val);
	}

	// Draws the mesh outline in grey and the width/height box in yellow.
	public void OnDrawGizmos()
	{
		MeshFilter mF = gameObject.GetComponent<MeshFilter>();
		if ( mF != null )
		{
			Mesh mesh = mF.sharedMesh;
			if ( mesh )
			{
				Gizmos.color = Color.grey;
				// Joins the vertices in index order and closes the loop from the last vertex back
				// to the first. This traces the quad's perimeter because CreateMesh and
				// UpdateGeometry place the four corners in loop order.
				for(int index = 0; index < mesh.vertexCount; ++index)
				{
					Vector3 start = transform.TransformPoint(mesh.vertices[index]);
					Vector3 end = transform.TransformPoint(mesh.vertices[(index + 1)%mesh.vertexCount]);
					Gizmos.DrawLine(start, end);
				}

				// The yellow box is the full frame shifted by origin, so it differs from the grey
				// outline when the cropping rectangle is smaller than the frame.
				Vector3[] boundingBox = GetWHBox();
				Gizmos.color = Color.yellow;
				for(int index = 0; index < boundingBox.Length; ++index)
				{
					Vector3 start = transform.TransformPoint(boundingBox[index]);
					Vector3 end = transform.TransformPoint(boundingBox[(index + 1)%boundingBox.Length]);
					Gizmos.DrawLine(start, end);
				}
			}
		}
	}

	/// <summary>
	/// Returns the corners of the uncropped width by height box, moved by the origin offset. With
	/// width 64, height 32 and ESIOF_UpperLeft, origin is (32, -16) and the corners span (0, -32)
	/// to (64, 0), so the transform sits at the top-left corner.
	/// </summary>
	private Vector3[]GetWHBox()
	{
		CalcOrigin();
		Vector3[] offsetNCroppingAppliedArr = new Vector3[4];
		offsetNCroppingAppliedArr[0] = new Vector3(-width*0.5f +  origin.x , -height*0.5f +  origin.y);
		offsetNCroppingAppliedArr[1] = new Vector3(+width*0.5f +  origin.x, -height*0.5f + origin.y);
		offsetNCroppingAppliedArr[2] = new Vector3(+width*0.5f +  origin.x, +height*0.5f + origin.y);
		offsetNCroppingAppliedArr[3] = new Vector3(-width*0.5f +  origin.x, +height*0.5f + origin.y);
		return offsetNCroppingAppliedArr;
	}

	/// <summary>
	/// Builds a looping "base" clip for the whole set and a looping "reset" clip holding only its
	/// first frame. Events are returned beside the clips at matching list positions instead of
	/// being attached. animSet must be non-empty, or reading animSet[0] throws.
	/// </summary>
	public static void CreateBaseAndResetAnimClips(int[] animSet, out List<AnimationClip> clips, out List<AnimationEvent[]> eventArr)
	{		
		clips = new List<AnimationClip>();
		eventArr = new List<AnimationEvent[]>();

		AnimationClip tempClip = null;
		AnimationEvent[] tempEvents = null;

		CreateAnimationClipAndEvents(animSet, "base", WrapMode.Loop, out tempClip, out tempEvents);
		if(tempClip != null)
		{
			clips.Add(tempClip);
			eventArr.Add(tempEvents);
		}
		CreateAnimationClipAndEvents (new int[]{animSet[0]}, "reset", WrapMode.Loop, out tempClip, out tempEvents);
		if (tempClip) {
			clips.Add (tempClip);
			eventArr.Add (tempEvents);
		}
	}
	
	
	/// <summary>
	/// Hides the sprite, empties and destroys its mesh, detaches the material, then destroys the
	/// GameObject. DestroyImmediate takes effect at once, also outside play mode.
	/// </summary>
	public static void DestroyGameObject(SpriteGameObject sgo)
	{
		MeshFilter mF = sgo.gameObject.GetComponent<MeshFilter>();
		sgo.gameObject.GetComponent<Renderer>().enabled = false;
		if (mF)
		{
			if(mF.sharedMesh != null) 
			{
				mF.sharedMesh.triangles = null;
				mF.sharedMesh.vertices = null;
				mF.sharedMesh.uv = null;
				mF.sharedMesh.normals = null;
				GameObject.DestroyImmediate(mF.sharedMesh);
				mF.sharedMesh = null;
			}
			
			if(mF.mesh != null)
			{
				GameObject.DestroyImmediate(mF.mesh);
				mF.mesh = null;
			}
		}
		// Only the renderer's reference is cleared; the material object itself is left alive.
		sgo.gameObject.GetComponent<Renderer>().sharedMaterial = null;
		GameObject.DestroyImmediate(sgo.gameObject);
	}
	
	public static SpriteGameObject CreateSpriteGameObject(string name, bool groupAnims = true)
	{
		return CreateSpriteGameObject(name, Vector3.zero, groupAnims);
	}
	/// <summary>
	/// AddComponent also adds the required MeshFilter, MeshRenderer and Animation components and
	/// runs Awake, which builds an empty mesh. The position is set after Init because Init resets
	/// the transform to zero.
	/// </summary>
	public static SpriteGameObject CreateSpriteGameObject(string name, Vector3 pos, bool groupAnims = true)
	{
		GameObject gameObject = new GameObject();
		SpriteGameObject sgo = gameObject.AddComponent<SpriteGameObject>();
		sgo.groupAnimations = groupAnims;
		
		sgo.imageName = name;
		sgo.gameObject.name = name;
		
		sgo.Init(GetSpriteDatabase());
		((SpriteImageI)sgo).Position = pos;
		
		return sgo;
	}


	/// <summary>
	/// Loads the asset from Resources by the file name of SpriteDatabase.SpriteDatabasePathName,
	/// without its extension. A failed load logs a warning and caches null. Unity's null test at
	/// the top fails for null or destroyed objects, so the next call tries the load again.
	/// </summary>
	public static SpriteDatabase GetSpriteDatabase()
	{
		if(sSpriteDatabase) return sSpriteDatabase;

		string spriteDBName = Path.GetFileNameWithoutExtension(SpriteDatabase.SpriteDatabasePathName);
		SpriteDatabase spriteDatabase = Resources.Load(spriteDBName,typeof(SpriteDatabase)) as SpriteDatabase;
		if(spriteDatabase == null)
		{
			Debug.LogWarning("Resources Load returned null!" + spriteDBName);
		}

		SpriteGameObject.sSpriteDatabase = spriteDatabase;
		return sSpriteDatabase;
	}

	/// <summary>
	/// Rebuilds the animation data from imageName. With groupAnimations it uses every AnimDesc for
	/// that base name; otherwise it builds a one-element array for the exact name. The array must
	/// be non-empty and each entry's animClips non-null. The first clip added becomes the default
	/// clip.
	/// </summary>
	public void ReInit(bool resetAnimationClipArray = false)
	{
		AnimDesc[] ad = null;

		if (groupAnimations) {
			// Now go to the sprite database to get the animation set.
			ad = spriteDatabase.GetAnimDescFromBaseName (imageName);
		} else {
			ad = new AnimDesc[1];
			ad [0] = spriteDatabase.GetAnimDesc (imageName);
		}

		SetAnimDesc(ad);

		foreach(AnimDesc thisAD in ad)
		{
			// The animation system throws an error when it already has a clip in the AnimationClip array and then you call AddClip
			// For each AnimDesc we obtained from ad, we were creating indentically animation clips. This creation occurred
			// in two methods. This next if-else block fixes this Unity system bug.
			if(resetAnimationClipArray && gameObject.GetComponent<Animation>()!=null)
			{
				// Replacing the component drops every clip already added. The flag is cleared so
				// this happens only before the first AnimDesc's clips, and later entries add to
				// the same component.
				DestroyImmediate(gameObject.GetComponent<Animation>());
				gameObject.AddComponent<Animation>();
				resetAnimationClipArray = false;
			}
			if(gameObject.GetComponent<Animation>() == null)
			{
				gameObject.AddComponent<Animation>();
			}
			foreach(AnimationClip clip in thisAD.animClips)
			{
				GetComponent<Animation>().AddClip(clip, clip.name);
				if(GetComponent<Animation>().clip == null)
				{
					GetComponent<Animation>().clip = clip;
				}
			}
			anim = gameObject.GetComponent<Animation>();
		}

	}

	/// <summary>
	/// The mesh is built and the position, origin, flags, frame and size are reset before ReInit,
	/// whose call into ChangeCurrentFrame reads curFrame and writes the mesh.
	/// </summary>
	public void Init(SpriteDatabase sdb)
	{
		spriteDatabase = sdb;

		gameObject.transform.position = Vector3.zero;
		gameObject.transform.localPosition = Vector3.zero;

		CreateMesh ();

		origin = Vector3.zero;
		flags = ESpriteImageOriginFlags.ESIOF_UpperLeft;

		curFrame = 0;
		width = height = 0;

		ReInit();
	}

	/// <summary>
	/// Changes the shared material, so other renderers using that material show the new texture
	/// too. The next ChangeCurrentFrame assigns a frame material or texture again.
	/// </summary>
	public void ReplaceTexture(Texture2D replaceTex2D)
	{
		this.GetComponent<Renderer> ().sharedMaterial.mainTexture = replaceTex2D;
	}

	/// <summary>
	/// Sets up a placeholder quad: four zero vertices, normals facing -Z, triangles (0,1,2) and
	/// (0,2,3), and UVs covering the whole texture. The corners run top-left, top-right,
	/// bottom-right, bottom-left, and UpdateGeometry later fills in real positions in the same
	/// order.
	/// </summary>
	private void CreateMesh()
	{
		MeshFilter mF = gameObject.GetComponent<MeshFilter>();
		
		// If the meshfilter doesn't have a mesh, then create one.
		if(mF.sharedMesh == null)
		{
			mF.sharedMesh = new Mesh();
		}
		
		Mesh mesh = mF.sharedMesh;
		mesh.vertices = new Vector3[]{Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero};
		mesh.normals = new Vector3[]{new Vector3(0,0,-1), new Vector3(0,0,-1), new Vector3(0,0,-1), new Vector3(0,0,-1)};
		mesh.triangles = new int[]{0, 1, 2, 0, 2, 3};
		mesh.uv = new Vector2[]{new Vector2(0,1), new Vector2(1,1), new Vector2(1,0), new Vector2(0,0)};
	}
	
	/// <summary>
	/// The first frame of the first AnimDesc becomes current. curFrame is set before
	/// ChangeCurrentFrame because that method looks up the current frame's cropping rectangle, so
	/// frameIndexes must be non-empty.
	/// </summary>
	public void SetAnimDesc(AnimDesc[] animDesc)
	{
		curFrame = animDesc[0].frameIndexes[0];
		this.animDesc = animDesc;
		CreateMaterialArray();
		ChangeCurrentFrame(curFrame);
	}
	
	
	// Copying the frame into the material array and animation
	// clips. This is the material array that actually will
	// be used during rendering.
	private void CreateMaterialArray()
	{
		// Entry i is the database material for the i-th frame index; frameIndexes {4, 5} gives the
		// materials of descriptions 4 and 5.
		materialArr = new Material[animDesc[0].frameIndexes.Length];
		
		for(int i = 0; i < animDesc[0].frameIndexes.Length; i++)
		{
			materialArr[i] = spriteDatabase.textureDescriptionArray[animDesc[0].frameIndexes[i]].material;
		}
	}
	
	/// <summary>
	/// Reuses the alternate material unless it is missing or uses another shader, and assigns it as
	/// the renderer's per-instance material. It then restarts at the first frame so
	/// ChangeCurrentFrame copies that frame's texture into it. Recording the shader lets Start
	/// reapply it.
	/// </summary>
	public void ChangeShader(Shader shader)
	{
		if(alternateMaterial == null || alternateMaterial.shader != shader)
		{
			alternateMaterial = new Material(shader);
		}
		differentShader = shader;
		GetComponent<Renderer>().material = alternateMaterial;
		curFrame = animDesc[0].frameIndexes[0];
		ChangeCurrentFrame(curFrame);
	}
	
	/// <summary>
	/// Builds a clip through CreateAnimationClipAndEvents and attaches its events, so playing the
	/// clip calls ChangeCurrentFrame for each frame value.
	/// </summary>
	private AnimationClip CreateAnimationClip(int [] frameSet, string animName, WrapMode wrapMode)
	{
		AnimationClip animClip = null;
		AnimationEvent [] events = null;
		int count = 0;
		foreach(int frameNum in frameSet)
		{
			if(frameNum < this.FrameCount)
			{
				count++;
			}
		}

		int j = 0;
		int[] sanitizedFrameSet = new int[count];
		foreach (int frameNum in frameSet) {
			if(frameNum < this.FrameCount)
			{
				sanitizedFrameSet[j++] = frameNum;
			}
		}

		CreateAnimationClipAndEvents(frameSet, animName, wrapMode, out animClip, out events);

		if(animClip != null)
		{
			foreach(AnimationEvent ae in events)
				animClip.AddEvent(ae);
		}
		return animClip;
	}
	
	/// <summary>
	/// Spaces events one thirtieth of a second apart, each calling ChangeCurrentFrame with its
	/// frame value, plus a final -1 event. For {4, 5, 6}, events fire at 0, 1/30 and 2/30 with 4, 5
	/// and 6, and the end event fires at 0.1 seconds. Events are only returned, not attached. The
	/// clip is marked legacy because the Animation component plays only legacy clips.
	/// </summary>
	private static void CreateAnimationClipAndEvents(int [] animFrameSet, string animName, WrapMode wrapMode, out AnimationClip animClip, out AnimationEvent [] events)
	{
		float FPS = 30;
		animClip = new AnimationClip();
		animClip.name = animName;
		animClip.legacy = true;
		float time = 0;
		
		events = new AnimationEvent[animFrameSet.Length+1];
		for(int frameIndex = 0; frameIndex < animFrameSet.Length; frameIndex++)
		{
			AnimationEvent evt = new AnimationEvent();
			evt.intParameter = animFrameSet[frameIndex];
			evt.time = time;
			evt.functionName = "ChangeCurrentFrame";
			events[frameIndex] = evt;
			time += (1/FPS);
		}
		
		AnimationEvent ae = new AnimationEvent();
		ae.intParameter = -1;	// SPECIAL CASE: end of animation, frame is left unchanged
		ae.time = time;	// Anim length = time of last frame + frame time
		ae.functionName = "ChangeCurrentFrame";
		events[animFrameSet.Length] = ae;
		
		
		animClip.wrapMode = wrapMode;
	}
	
	
	/// <summary>
	/// anim must already be set, for example by ReInit, Awake or SetupAnimations.
	/// </summary>
	public void CreateAnimation(int [] frameSet, string animName, WrapMode wrapMode)
	{
		AnimationClip animClip = CreateAnimationClip(frameSet, animName, wrapMode);
		if (animClip)
			anim.AddClip(animClip, animName);
	}
		
	/// <summary>
	/// Ensures an Animation component exists and adds a looping "reset" clip whose one-element
	/// array holds 0. When there is more than one frame, it also adds a looping "base" clip with
	/// values 0 to n-1.
	/// </summary>
	public void SetupAnimations()
	{
		anim = gameObject.GetComponent<Animation>();
		if(anim == null)
		{
			anim = gameObject.AddComponent<Animation>();
		}

		// do the "reset" clip, which is 1 index set to 0!
		CreateAnimation(new int[1], "reset", WrapMode.Loop);
		
		if(animDesc[0].frameIndexes.Length > 1)
		{
			int[] animationSet = new int[animDesc[0].frameIndexes.Length];
			for(int i = 0; i < animDesc[0].frameIndexes.Length; i++)
			{
				animationSet[i] = i;			
			}
			CreateAnimation(animationSet, "base", WrapMode.Loop);
		}
		
	}
	
	public void Awake()
	{

		MeshFilter mF = gameObject.GetComponent<MeshFilter>();
		// In the editor (not playing), copies of this object share the same mesh.
		// Make <mF.sharedMesh> an independent copy, so that changing it
		// does not affect the other copies.
		if(Application.isEditor && !Application.isPlaying && mF.sharedMesh != null)
		{
			Mesh theMesh = new Mesh();
			theMesh.vertices = mF.sharedMesh.vertices;
			theMesh.normals = mF.sharedMesh.normals;
			theMesh.uv = mF.sharedMesh.uv;
			theMesh.triangles = mF.sharedMesh.triangles;
			theMesh.tangents = mF.sharedMesh.tangents;
			mF.sharedMesh = theMesh;	
		}

		// A missing mesh is rebuilt, and if animation data is already stored, the first frame is
		// shown again to restore vertices, UVs and material.
		if(mF.sharedMesh == null)
		{
			CreateMesh();
			if(animDesc != null && animDesc.Length>0) {
				curFrame = animDesc[0].frameIndexes[0];
				ChangeCurrentFrame(curFrame);
			}
		}
		anim = gameObject.GetComponent<Animation>();
	}
	
	// at Start() the spriteDatabase has finally been restored, if destroyAndSave was called 
	public void Start()
	{
		if (spriteDatabase == null) {
			spriteDatabase = GetSpriteDatabase ();
		}
		
		if(differentShader) {
			ChangeShader(differentShader);
		}
	}
	
	/// <summary>
	/// Shows the last entry of the first animation's frame list.
	/// </summary>
	private void GotoLastFrame(int ignore)
	{
		ChangeCurrentFrame(animDesc[0].frameIndexes[animDesc[0].frameIndexes.Length-1]);
	}
	
	// changes the displayed frame at the next clock cycle;
	// that is, before the next render.
	// "sets up" the geometry.
	private void ChangeCurrentFrame(int newCurFrame)
	{
		if(newCurFrame == -1) {
			return;
		}

		// newCurFrame indexes the database's texture descriptions; an out-of-range value throws
		// here.
		TextureDesc currentTD = spriteDatabase.textureDescriptionArray[newCurFrame];
		
		int tempWidth = (int) currentTD.dimension.x;
		int tempHeight = (int) currentTD.dimension.y;
		
		bool geoChanged =  ( (spriteDatabase.textureDescriptionArray[curFrame].CroppingRect !=  spriteDatabase.textureDescriptionArray[newCurFrame].CroppingRect) || width != tempWidth) || (height != tempHeight);
		curFrame = newCurFrame;
		
		width = tempWidth;
		height = tempHeight;
		cropRect = currentTD.CroppingRect;
		// When an atlas material is present, it takes priority for both the UV rectangle and the
		// material or texture chosen below.
		if(currentTD.atlasMaterial)
		{
			uvRect = new Rect(currentTD.atlastUvRect.x, currentTD.atlastUvRect.y, currentTD.atlastUvRect.width, currentTD.atlastUvRect.height);			
		} else {
			uvRect = new Rect(currentTD.UvRect.x, currentTD.UvRect.y, currentTD.UvRect.width, currentTD.UvRect.height);
		}


		// Runs after width, height, cropRect and uvRect are updated, since UpdateGeometry reads
		// all four.
		UpdateGeometry();
		

		// With an alternate shader active only its texture changes, which keeps the custom shader.
		// Otherwise the frame's own material is assigned as the shared material.
		if(alternateMaterial)
		{
			if(currentTD.atlasMaterial) {
				alternateMaterial.mainTexture = currentTD.atlasMaterial.mainTexture;
			} else {
				alternateMaterial.mainTexture = currentTD.material.mainTexture;
			}
		} else if (currentTD.atlasMaterial) {
			GetComponent<Renderer>().sharedMaterial = currentTD.atlasMaterial;
		} else {
			GetComponent<Renderer>().sharedMaterial = currentTD.material;
		}
	}

	//	  Origin flags
	//	  ===============================================
	//	  ESIOF_UpperLeft,
	//	  ESIOF_UpperCenter,
	//	  ESIOF_UpperRight,
	//	  ESIOF_CenterLeft,
	//	  ESIOF_Center,
	//	  ESIOF_CenterRight,
	//	  ESIOF_LowerLeft,
	//	  ESIOF_LowerCenter,
	//	  ESIOF_LowerRight,
	//	  ESIOF_Custom
	//	  (where center of sprite is)
	//	  
	//	  offscreen			  offscreen
	//	  ====================
	//	  |UL |	 UP |   UR |
	//	  |  | 		  |	|
	//	  |  | 		  |	|
	//	  --------------------
	//	  |	CL|		C   CR|
	//	  |  | 		  |	|
	//	  |  | 		  | 	|
	//	  --------------------
	//	  |	LL|		L   LR|
	//	  | 	|		  | 	|
	//	  | 	|		  |	|
	//	  --------------------
	//	  offscreen			 offscreen
	//	  
	//	  
	//	  (below, x indicates where 0,0 is
	//	  ==================================
	//	  x---------------------|
	//	  |			  |
	//	  |			  | H
	//	  |		+/- W		  |
	//	  |			  |
	//	  |---------------------|
	private void CalcOrigin()
	{
		// Uses offsets of half the width or height so the named point of the box lands on the
		// transform. For width 64 and height 32, ESIOF_LowerRight gives (-32, 16), so the quad's
		// bottom-right corner sits at the origin. ESIOF_Center falls to the default and gives
		// zero.
		switch(flags)
		{
		case ESpriteImageOriginFlags.ESIOF_CenterLeft:
			origin = new Vector3(width*0.5f,0);
			break;
		case ESpriteImageOriginFlags.ESIOF_CenterRight:
			origin = new Vector3(-width*0.5f, 0);
			break;
		case ESpriteImageOriginFlags.ESIOF_LowerLeft:
			origin = new Vector3(width*0.5f, height*0.5f);
			break;
		case ESpriteImageOriginFlags.ESIOF_LowerCenter:
			origin = new Vector3(0, height*0.5f);
			break;
		case ESpriteImageOriginFlags.ESIOF_LowerRight:
			origin = new Vector3(-width*0.5f, height*0.5f);
			break;
		case ESpriteImageOriginFlags.ESIOF_UpperLeft:
			origin = new Vector3(width*0.5f, -height*0.5f);
			break;
		case ESpriteImageOriginFlags.ESIOF_UpperCenter:
			origin = new Vector3(0, - height*0.5f);
			break;
		case ESpriteImageOriginFlags.ESIOF_UpperRight:
			origin = new Vector3(-width * 0.5f, -height * 0.5f);
			break;
		case ESpriteImageOriginFlags.ESIOF_Custom:
			// In this case, the origin is left as it is.
			break;
		default:
			origin = Vector3.zero;
			break;
		}
		
	}
	// changes the geometry / uv coords to match what is specified
	// by the cropRect.
	public void UpdateGeometry()
	{
		// Measures corners from the cropping rectangle, taken from the frame's lower-left corner
		// and placed relative to the frame's center. For width 64, height 32 and crop (8, 4, 48,
		// 24), vertex 0 is (-24, 12) and vertex 2 is (24, -12), so the quad covers only the
		// cropped area.
		Vector3[] offsetNCroppingAppliedArr = new Vector3[4];
		offsetNCroppingAppliedArr[0] = new Vector3(-width*0.5f + cropRect.x, -height*0.5f + cropRect.y + cropRect.height);
		offsetNCroppingAppliedArr[1] = new Vector3(-width*0.5f + cropRect.x + cropRect.width, -height*0.5f + cropRect.y + cropRect.height);
		offsetNCroppingAppliedArr[2] = new Vector3(-width*0.5f + cropRect.x + cropRect.width, -height*0.5f + cropRect.y);
		offsetNCroppingAppliedArr[3] = new Vector3(-width*0.5f + cropRect.x, -height*0.5f + cropRect.y);
		
		// ESIOF_Center leaves the quad centered on the transform.
		if(Flags != ESpriteImageOriginFlags.ESIOF_Center)
		{
			CalcOrigin();
			
			for(int i = 0; i < offsetNCroppingAppliedArr.Length; i++)
			{
				offsetNCroppingAppliedArr[i] = offsetNCroppingAppliedArr[i] + origin;
			}
		}
		
		MeshFilter mF = gameObject.GetComponent<MeshFilter>();
		Mesh mesh = mF.sharedMesh;
		// Creating a mesh here lets the Flags setter or a frame change work even when no mesh
		// exists yet.
		if(mesh == null)
		{
			mF.sharedMesh = new Mesh();
			mesh = mF.sharedMesh;
		}
		
		mesh.vertices = offsetNCroppingAppliedArr;
		mesh.normals = new Vector3[]{new Vector3(0, 0, -1), new Vector3(0, 0, -1), new Vector3(0, 0, -1), new Vector3(0, 0, -1)};
		// UVs follow the vertex order top-left, top-right, bottom-right, bottom-left, so uvRect's
		// yMax edge maps to the top of the quad.
		mesh.uv = new Vector2[]{new Vector2(uvRect.xMin, uvRect.yMax),  
			new Vector2(uvRect.xMax, uvRect.yMax), 
			new Vector2(uvRect.xMax, uvRect.yMin),
			new Vector2(uvRect.xMin, uvRect.yMin)};
		
		Bounds bounds = new Bounds(Vector3.zero, new Vector3(width*2, height*2));
		
		mesh.Optimize();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
	
	// Note: Do not put in LateUpdate, only Update
	// so the scripts that change the texture match up.
	public void Update()
	{
		// The shader gets switched and reexported when you play the game.
		// This makes it change back when the game ends.
		if(Application.isEditor && !Application.isPlaying && differentShader != null && alternateMaterial != null)
		{
			// Reapplies the shader and then clears differentShader, so this runs only on the first
			// editor update after it was set.
			ChangeShader(differentShader);
			differentShader = null;
		}
	}

	#region Properties


	/// <summary>
	/// Number of entries in the first AnimDesc's frame list.
	/// </summary>
	public int FrameCount
	{
		get {
			return animDesc[0].frameIndexes.Length;
		}
	}

	public ESpriteImageOriginFlags Flags
	{
		get { return flags; }
		// Setting the property recomputes origin and mesh at once; writing the flags field
		// directly has no effect until the next UpdateGeometry.
		set { flags = value; UpdateGeometry();	}
	}

	public bool Visible
	{
		get { return GetComponent<Renderer>().enabled; }
		set { GetComponent<Renderer>().enabled = value; }
	}
	#endregion
}
