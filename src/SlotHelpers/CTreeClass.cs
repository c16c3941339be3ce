/*
 * A tree node over line definitions that picks out the lines whose value at this node's offset is
 * already a child key.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTreeClass {
	private int offset;
	private Dictionary<int,CTreeClass> intTCDict;
	private List<int> lineDefIndexList;

	/// <summary>
	/// This constructor leaves the dictionary and list null, so nodes built with it cannot take
	/// lines.
	/// </summary>
	private CTreeClass() {
	}

	public CTreeClass( int index ) {
		intTCDict        = new Dictionary<int, CTreeClass>();
		lineDefIndexList = new List<int>();
		offset = 0;
	}

	public Dictionary<int,CTreeClass> IntTCDict { 
		get { return( intTCDict ); }
	}

	/// <summary>
	/// The offset is always 0 here, so only the first value of each line is checked. Every line
	/// needs at least one entry.
	/// </summary>
	public void AddLines( List<List<int>> lineDefList ) {
		for ( int i = 0; i < lineDefList.Count; i++ ) {
			int key = lineDefList[i][offset];
			if ( intTCDict.ContainsKey( key ) ) {
				lineDefIndexList.Add( i );
			}
		}
	}
}
