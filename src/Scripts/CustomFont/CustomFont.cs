/*
 * Builds text out of per-character glyph objects, in one of two modes: sprite glyphs (numGlyphs)
 * or mesh GameObjects (numGlyphGOs), each matched to a character by the first letter of the
 * glyphMap entry at the same index. Init must run first; Awake calls it. Init fills the two lookup
 * tables and hides the template glyphs. CreateString picks the sprite path whenever any sprite
 * glyph was registered, and otherwise uses the mesh path. Both paths parent fresh copies under a
 * new root GameObject named "number", and DeleteNum tears such a root down again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomFont : MonoBehaviour {
	public SpriteGameObject[] numGlyphs;	// each one must be the same size.
	struct SGlyphGoDesc {
		public GameObject go;
		public float       width;
		/// <summary>
		/// Width is the mesh's horizontal extent plus spacing, so vertices spanning x = -10 to 14
		/// give 24 + 4 = 28. A null go leaves the width at 0 and skips the mesh lookup.
		/// </summary>
		public SGlyphGoDesc( GameObject go, float spacing = 4.0f ) {
			this.go = go;
			width = 0.0f;
			if ( go != null ) {
				MeshFilter mf = go.GetComponent<MeshFilter>();
				Mesh m = mf.mesh;
				width = ComputeMeshWidth(m) + spacing;
			}
		}
		/// <summary>
		/// Scans every vertex for the smallest and largest x. An empty mesh would leave MinValue
		/// minus MaxValue, so glyph meshes need vertices.
		/// </summary>
		private float ComputeMeshWidth( Mesh m ) {
			float minX = float.MaxValue;
			float maxX = float.MinValue;
			foreach( Vector3 v in m.vertices ) {
				if ( v.x > maxX ) {
					maxX = v.x;
				}
				if ( v.x < minX ) {
					minX = v.x;
				}
			}
			return( maxX - minX );
		}
	}

	public GameObject[] numGlyphGOs;

	public string[] glyphMap;
	private Dictionary<char,SpriteGameObject> glyphNameToObject = new Dictionary<char, SpriteGameObject>();
	private Dictionary<char,SGlyphGoDesc>     glyphNameToGODesc = new Dictionary<char, SGlyphGoDesc>();

	public int glyphGoHeight;
	public float spaceWidth;

	public float charSpacing = 4.0f;

	public enum EFontAlign {
		efa_center,
		efa_top_down,
	}

	private void Awake() {
		Init();
	}

	private void Init() {
		// setup our glyph to GO table and hide the default glyphs

		// hook up the sprite images.
		for ( int i = 0; i < numGlyphs.Length; i++ ) {
			// glyphMap needs at least as many non-empty entries as each glyph array, and only its
			// first character is used. Assigning through the indexer means a repeated character or
			// a second Init overwrites the entry rather than throwing.
			glyphNameToObject[ glyphMap[i][0] ] = numGlyphs[i];
			numGlyphs[i].Visible = false;
		}
		// hook up the GO's and hide them.
		for ( int i = 0; i < numGlyphGOs.Length; i++ ) {
			glyphNameToGODesc[ glyphMap[i][0] ] = new SGlyphGoDesc( numGlyphGOs[i], charSpacing );
			numGlyphGOs[i].GetComponent<Renderer>().enabled = false;
		}
		// add a space glyph
		if ( glyphNameToGODesc.Count > 0 ) {
			// The space has no mesh, so the width from the constructor is 0 and spaceWidth
			// replaces it. It is only added in mesh mode, and only when at least one mesh glyph
			// exists.
			SGlyphGoDesc zGlyph = new SGlyphGoDesc( null, charSpacing );
			zGlyph.width = spaceWidth;
			glyphNameToGODesc[' '] = zGlyph;
		}
	}

	public void SetVisibility( GameObject numGo, bool vis ) {
		SpriteGameObject[] sgArry = numGo.GetComponentsInChildren<SpriteGameObject>();
		foreach ( SpriteGameObject sg in sgArry ) {
			sg.Visible = vis;
		}
		// Renderers are switched only when the root holds SpriteGameObjects, so a mesh-glyph
		// string is left unchanged by this call.
		if ( sgArry.Length > 0 ) {
			Renderer[] renderers = numGo.GetComponentsInChildren<Renderer>();
			foreach ( Renderer r in renderers ) {
				r.enabled = vis;
			}
		}
	}

	public int GetCharHeight() {
		int height = glyphGoHeight;
		// In sprite mode the first sprite's height stands for all glyphs, which relies on every
		// glyph being the same size.
		if ( numGlyphs.Length > 0 ) {
			height = numGlyphs[0].height;
		}
		return height;
	}

	public int GetCharWidth( char c ) {
		int width = 0;
		if ( numGlyphs.Length > 0 ) {
			// The dictionary indexer throws KeyNotFoundException for a character that has no
			// glyph. In mesh mode the float width is truncated, so 28.9 returns 28.
			width = glyphNameToObject[c].width;
		} else {
			width = (int)glyphNameToGODesc[c].width;
		}
		return width;
	}

	public void DeleteNum( GameObject numGo ) {
		SpriteGameObject[] sgArry = numGo.GetComponentsInChildren<SpriteGameObject>();
		for ( int i = 0; i < sgArry.Length; i++ ) {
			SpriteGameObject.DestroyGameObject( sgArry[i] );
			sgArry[i] = null;
		}
		// see if we have any other geometry underneath
		if ( sgArry.Length == 0 ) {
			// This runs only for mesh-glyph strings, which have no SpriteGameObject children.
			// Sprite children go through SpriteGameObject.DestroyGameObject instead.
			for ( int i = 0; i < numGo.transform.childCount; i++ ) {
				Destroy( numGo.transform.GetChild(i).gameObject );
			}
		}
		Destroy( numGo );
		// Forces a collection of generation 0 only, once the whole string tree has been queued for
		// destruction.
		System.GC.Collect(0);
	}

	public GameObject CreateString( string str, float scale = 1.0f, EFontAlign align = EFontAlign.efa_center, Shader altShader = null ) {
		if ( glyphNameToObject.Count > 0 ) {
			return CreateStringSGO( str, scale, align, altShader );
		} else {
			return CreateStringGO( str, scale, align, altShader );
		}
	}

	public GameObject CreateStringSGO( string str, float scale = 1.0f, EFontAlign align = EFontAlign.efa_center, Shader altShader = null ) {
		GameObject numGo = new GameObject( "number" );
		Vector3 scaleVal = new Vector3( scale, scale, scale );
		int width  = 0;
		int height = 0;
		List<SpriteGameObject> segs = new List<SpriteGameObject>();
		foreach ( char character in str ) {
			// Characters without a sprite glyph are skipped silently and take up no space.
			if ( !glyphNameToObject.ContainsKey( character ) ) {
				continue;
			}
			width  += glyphNameToObject[character].width;
			height += glyphNameToObject[character].height;
			SpriteGameObject so = SpriteGameObject.CreateSpriteGameObject( glyphNameToObject[character].imageName, false );
			segs.Add( so );
			so.Flags = SpriteGameObject.ESpriteImageOriginFlags.ESIOF_UpperLeft;
			so.transform.parent = numGo.transform;
			so.transform.localPosition = Vector3.zero;
			if ( altShader ) {
				so.GetComponent<Renderer>().material.shader = altShader;
			}
		}
		switch( align ) {
		case EFontAlign.efa_center:
			// Sprites use an upper-left origin, so x is the left edge of the first glyph. For
			// three glyphs 20 wide and 30 high, x starts at -30 and y at 15 (half the average
			// height), both then multiplied by scale.
			float x = -( width / 2.0f );
			float y = segs.Count == 0 ? 0.0f : ((float)height / (float)segs.Count) * 0.5f;
			x *= scaleVal.x;
			y *= scaleVal.y;
			foreach ( SpriteGameObject so in segs ) {
				so.transform.localPosition = new Vector3( x, y, 0.0f );
				so.transform.localScale = scaleVal;
				x += so.width * scaleVal.x;
			}
			break;
		case EFontAlign.efa_top_down:
			// start at the top and walk down.
			float x2 = segs.Count == 0 ? 0.0f : -( segs[0].width / 2.0f );
			// The column is centred on the first glyph's width only, and each sprite steps down by
			// its own scaled height.
			float y2 = 0.0f;
			x2 *= scaleVal.x;
			foreach ( SpriteGameObject so in segs ) {
				so.transform.localPosition = new Vector3( x2, y2, 0.0f );
				so.transform.localScale = scaleVal;
				y2 -= so.height * scaleVal.y;
			}
			break;
		}
		return numGo;
	}

	public GameObject CreateStringGO( string str, float scale = 1.0f, EFontAlign align = EFontAlign.efa_center, Shader altShader = null ) {
		GameObject numGo = new GameObject( "number" );
		Vector3 scaleVal = new Vector3( scale, scale, scale );
		float width  = 0;
		float height = 0;
		List<GameObject>  gos    = new List<GameObject>();
		List<float>       widths = new List<float>();
		foreach ( char character in str ) {
			if ( glyphNameToGODesc.ContainsKey( character ) ) {
				// Unlike the sprite path, widths here are stored already scaled, so the centring
				// below does not multiply by scale again.
				float currWidth = glyphNameToGODesc[character].width * scaleVal.x;
				widths.Add( currWidth );
				width  += currWidth;
				height += glyphGoHeight;
				GameObject go = glyphNameToGODesc[character].go;
				// A space has no template, so an empty GameObject named "space" is made instead.
				// It still fills a slot in widths and adds glyphGoHeight to height.
				GameObject glyphGo = go != null ? (GameObject)Instantiate( glyphNameToGODesc[character].go ) : new GameObject("space");
				if ( glyphGo.GetComponent<Renderer>() != null ) {
					glyphGo.GetComponent<Renderer>().enabled = true;
				}
				glyphGo.SetActive( true );
				gos.Add( glyphGo );
				glyphGo.transform.parent = numGo.transform;
				glyphGo.transform.localPosition = Vector3.zero;
				if ( altShader && glyphGo.GetComponent<Renderer>() != null ) {
					glyphGo.GetComponent<Renderer>().material.shader = altShader;
				}
			}
		}
		switch( align ) {
		case EFontAlign.efa_center:
			float x = -( width / 2.0f );
			float y = gos.Count == 0 ? 0.0f : (height / (float)gos.Count) * 0.5f;
			int idx = 0;
			foreach ( GameObject go in gos ) {
				// Meshes are placed by their centre, so each one sits half its width past the
				// running left edge. With widths 10 and 20, x starts at -15 and the centres land
				// at -10 and 5.
				go.transform.localPosition = new Vector3( x + widths[idx] * 0.5f, y, 0.0f );
				go.transform.localScale = scaleVal;
				x += widths[idx];
				idx++;
			}
			break;
		case EFontAlign.efa_top_down:
			// start at the top and walk down.
			float x2 = 0.0f;
			float y2 = 0.0f;
			x2 *= scaleVal.x;
			foreach ( GameObject go in gos ) {
				go.transform.localPosition = new Vector3( x2, y2, 0.0f );
				go.transform.localScale = scaleVal;
				y2 -= glyphGoHeight * scaleVal.y;
			}
			break;
		}
		return numGo;
	}

	public GameObject CreateNum( int num, bool highlighted = false, float scale = 1.0f, EFontAlign align = EFontAlign.efa_center, Shader altShader = null ) {
		return( CreateString( num.ToString(), scale, align, altShader ) );
	}

	public string createName = string.Empty;

	// static entry point for creating strings
	public static GameObject CreateStaticString( CustomFont cf, string str ) {
		// Calling Init here lets a font whose Awake has not run yet still build a string. Because
		// Init overwrites its table entries, calling it again is harmless.
		cf.Init();
		return cf.CreateString( str );
	}
}
