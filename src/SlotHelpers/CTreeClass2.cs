/*
 * A prefix tree over line definitions. Each node holds the prefix that leads to it (lineTreeList),
 * its children keyed by the next value, and the indexes of the line definitions that start with
 * that prefix. A root is made with the int constructor, and children come from AddChild.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTreeClass2 {
	private int offset;
	private Dictionary<int,CTreeClass2> intTCDict;
	private List<int> lineTreeList;
	private List<int> lineDefIndexList;

	public CTreeClass2() {
		Init();
		offset = -1;
	}

	public CTreeClass2( int index ) {
		Init();
		offset = 0;
	}

	private void Init() {
		intTCDict        = new Dictionary<int,CTreeClass2>();
		lineDefIndexList = new List<int>();
		lineTreeList     = new List<int>();
	}

	/// <summary>
	/// Returns the new child, which gets its own copy of the given prefix. If the key already
	/// exists it returns null and the existing child is kept.
	/// </summary>
	public CTreeClass2 AddChild( int key, List<int> _lineTreeList ) {
		if ( !intTCDict.ContainsKey( key ) ) {
			CTreeClass2 ctc2 = new CTreeClass2();
			intTCDict[ key ] = ctc2;

			ctc2.lineTreeList = new List<int>( _lineTreeList );
			return( ctc2 );
		} else {
			return( null );
		}
	}

	/// <summary>
	/// Records each line whose first values equal this node's prefix. For the prefix [1,0], [1,0,2]
	/// matches and [1,1,0] does not. An empty prefix matches every line, and each line must be at
	/// least as long as the prefix.
	/// </summary>
	public void BuildLineDefIndexList( List<List<int>> lineDefList ) {
		for ( int i = 0; i < lineDefList.Count; i++ ) {
			bool good = true;
			for ( int j = 0; j < lineTreeList.Count; j++ ) {
				if ( lineDefList[i][j] != lineTreeList[j] ) {
					good = false;
					break;
				}
			}
			if ( good ) {
				lineDefIndexList.Add( i );
			}
		}
	}

	/// <summary>
	/// Returns null when no child has this key.
	/// </summary>
	public CTreeClass2 FindChild( int key ) {
		if ( intTCDict.ContainsKey( key ) ) {
			return( intTCDict[ key ] );
		}
		return( null );
	}

	public void DumpNode() {
		string dump = string.Empty;
		for ( int i = 0; i < lineTreeList.Count; i++ ) {
			dump = dump + lineTreeList[i];
			if ( (i+1) < lineTreeList.Count ) {
				dump = dump + ", ";
			}
		}
		dump = dump + " lineCount = " + lineDefIndexList.Count;
	}

	public Dictionary<int,CTreeClass2> IntTCDict { 
		get { return( intTCDict ); }
	}

	public List<int> LineDefIndexList {
		get { return( lineDefIndexList ); }
	}

	/// <summary>
	/// Replaces the current index list with a copy of the one given, rather than adding to it.
	/// </summary>
	public void AddLines( List<int> _lineDefIndexList ) {
		lineDefIndexList = new List<int>( _lineDefIndexList );
	}

}
