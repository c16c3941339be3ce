/*
 * Converts between loosely typed Hashtable/ArrayList data and typed definitions. Button and text
 * layouts are read into structs of names, positions and sizes. Game statistics and purchase
 * records are built in code and flattened back with ToHash for posting to the address in each
 * type's static urlString. MessageDef is the abstract base for dated messages, which sort by their
 * date. Every Parse starts from defaults and overwrites only the keys present, so missing keys are
 * not an error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wraps a single Vector2 that starts at zero and can be filled from a hashtable.
/// </summary>
public class Vec2Def
{
	Vector2 vec = Vector2.zero;

	public Vec2Def() {}
	public Vec2Def( Vector2 v ) { vec = v; }

	/// <summary>
	/// Reads "x" and "y" as strings, unlike the other parsers, which expect boxed doubles; an
	/// absent key leaves that component at 0.
	/// </summary>
	static public Vec2Def Parse( System.Collections.Hashtable hash )
	{
		Vec2Def parsedVec = new Vec2Def();

		if( hash.ContainsKey( "x" ) )
		{
			string x = (string)hash[ "x" ];
			// The invariant culture makes "1.5" parse as 1.5 even where the local decimal
			// separator is a comma; a malformed string throws FormatException.
			parsedVec.vec.x = float.Parse( x, System.Globalization.CultureInfo.InvariantCulture );
		}

		if( hash.ContainsKey( "y" ) )
		{
			string y = (string)hash[ "y" ];
			parsedVec.vec.y = float.Parse( y, System.Globalization.CultureInfo.InvariantCulture );
		}

		return parsedVec;
	}
}

public class ButtonDef
{
	public string buttonName = string.Empty;
	public string actionName = string.Empty;
	public Vector2 position = Vector2.zero;
	public Vector2 dimension = Vector2.zero;

	public ButtonDef( string name, string actionName_, Vector2 pos, Vector2 dim )
	{
		buttonName = name;
		actionName = actionName_;
		position = pos;
		dimension = dim;
	}

	public ButtonDef() {}

	/// <summary>
	/// Maps "name" to buttonName and "bgurl" to actionName, with x/y as position and w/h as
	/// dimension.
	/// </summary>
	static public ButtonDef Parse( System.Collections.Hashtable bHash )
	{
		ButtonDef def = new ButtonDef();

		if( bHash.ContainsKey("name") )
		{
			def.buttonName = (string) bHash["name"];
		}

		if( bHash.ContainsKey("bgurl") )
		{
			def.actionName = (string) bHash["bgurl"];
		}

		if( bHash.ContainsKey("x") )
		{
			// The double-then-float cast needs the value boxed as a double; a boxed int or a
			// string throws InvalidCastException.
			def.position.x = (float)(double) bHash["x"];
		}
		
		if( bHash.ContainsKey("y") )
		{
			def.position.y = (float)(double) bHash["y"];
		}

		if( bHash.ContainsKey("w") )
		{
			def.dimension.x = (float)(double) bHash["w"];
		}
		
		if( bHash.ContainsKey("h") )
		{
			def.dimension.y = (float)(double) bHash["h"];
		}

		return def;
	}

	/// <summary>
	/// Every element must be a Hashtable or the cast throws; the output keeps the input order and
	/// an empty list gives an empty result.
	/// </summary>
	static public List<ButtonDef> Parse( System.Collections.ArrayList al )
	{
		List<ButtonDef> defs = new List<ButtonDef>();
		for( int i = 0; i < al.Count; ++i )
		{
			System.Collections.Hashtable bHash = (System.Collections.Hashtable) al[i];
			ButtonDef def = ButtonDef.Parse(bHash);
			defs.Add(def);
		}
		return defs;
	}

}

public class TextDef
{
	public string textName = string.Empty;
	public string text = string.Empty;
	public Vector2 position = Vector2.zero;
	public Vector2 dimension = Vector2.zero;
	public TextAnchor alignment = TextAnchor.MiddleCenter;
	public int fontSize = 14;

	public TextDef( string textName_, string text_, Vector2 pos, Vector2 dim )
	{
		textName = textName_;
		text = text_;
		position = pos;
		dimension = dim;
	}

	public TextDef() {}

	/// <summary>
	/// Same key layout as ButtonDef plus "text", "align" and "fontsize"; alignment defaults to
	/// MiddleCenter and fontSize to 14.
	/// </summary>
	static public TextDef Parse( System.Collections.Hashtable bHash )
	{
		TextDef def = new TextDef();
		
		if( bHash.ContainsKey("name") )
		{
			def.textName = (string) bHash["name"];
		}
		
		if( bHash.ContainsKey("text") )
		{
			def.text = (string) bHash["text"];
		}
		
		if( bHash.ContainsKey("x") )
		{
			def.position.x = (float)(double) bHash["x"];
		}
		
		if( bHash.ContainsKey("y") )
		{
			def.position.y = (float)(double) bHash["y"];
		}
		
		if( bHash.ContainsKey("w") )
		{
			def.dimension.x = (float)(double) bHash["w"];
		}
		
		if( bHash.ContainsKey("h") )
		{
			def.dimension.y = (float)(double) bHash["h"];
		}

		// Only "center", "left" and "right" are recognised, with exact, case-sensitive matching;
		// any other value leaves the previous alignment in place.
		if( bHash.ContainsKey("align"))
		{
			string align = (string)bHash["align"];
			if ( align == "center")
				def.alignment = TextAnchor.MiddleCenter;
			if ( align == "left")
				def.alignment = TextAnchor.MiddleLeft;
			if ( align == "right")
				def.alignment = TextAnchor.MiddleRight;
		}

		if( bHash.ContainsKey("fontsize") )
		{
			// The cast truncates toward zero, so 13.9 becomes a font size of 13.
			def.fontSize = (int)(double) bHash["fontsize"];
		}
		
		return def;
	}

	static public List<TextDef> Parse( System.Collections.ArrayList al )
	{
		List<TextDef> defs = new List<TextDef>();
		for( int i = 0; i < al.Count; ++i )
		{
			System.Collections.Hashtable bHash = (System.Collections.Hashtable) al[i];
			TextDef def = TextDef.Parse(bHash);
			defs.Add(def);
		}
		return defs;
	}
}

/// <summary>
/// Postable record: ToHash supplies the body fields and Url the destination.
/// </summary>
public abstract class PostDef
{
	abstract public System.Collections.Hashtable ToHash();
	abstract public string Url{ get; }
}

public class GameDataDef : PostDef
{
	/// <summary>
	/// Shared by every instance and null until assigned, so Url returns null until it is set.
	/// </summary>
	public static string urlString;

	public double sessionspins;
	public double sessionwon;
	public double sessionwagered;
	public double sessionTimeSeconds;
	public double curcredits;
	public double curbetamt;
	public double coinin;
	public double coinout;
	public double numAdClicks;


	public GameDataDef(	double sessionspins_,
	                   	double sessionwon_,
	                   	double sessionwagered_,
	                   	double sessionTimeSeconds_,
	                   	double curcredits_,
	                   	double curbetamt_,
	                   	double coinin_,
	                   	double coinout_,
	                   	double numAdClicks_)
	{
		sessionspins = sessionspins_;
		sessionwon = sessionwon_;
		sessionwagered = sessionwagered_;
		sessionTimeSeconds = sessionTimeSeconds_;
		curcredits = curcredits_;
		curbetamt = curbetamt_;
		coinin = coinin_;
		coinout = coinout_;
		numAdClicks = numAdClicks_;
	}

	public GameDataDef() 
	{
		// Chained assignment zeroes every counter; doubles already default to 0, so this only
		// makes the starting state explicit.
		coinin = coinout = sessionspins = sessionwon = sessionwagered = sessionTimeSeconds = curcredits = curbetamt = numAdClicks = 0;
	}

	public override System.Collections.Hashtable ToHash()
	{
		System.Collections.Hashtable ht = new System.Collections.Hashtable();
		ht.Add("sessionspins",sessionspins);
		ht.Add("sessionwon",sessionwon);
		ht.Add("sessionwagered",sessionwagered);
		ht.Add("sessionTimeSeconds",sessionTimeSeconds);
		ht.Add("curcredits",curcredits);
		ht.Add("curbetamt",curbetamt);
		ht.Add("coinin",coinin);
		ht.Add("coinout",coinout);
		ht.Add("numAdClicks",numAdClicks);
		// Each hash carries the runtime type name so the receiver can tell the record kinds apart.
		ht.Add("datatype",this.GetType().ToString());
		return ht;
	}

	/// <summary>
	/// Every value present must be boxed as double or the cast throws; "datatype" is ignored on the
	/// way back in.
	/// </summary>
	static public GameDataDef Parse( System.Collections.Hashtable ht )
	{
		GameDataDef def = new GameDataDef();
		if( ht.ContainsKey("sessionspins") )
			def.sessionspins = (double)ht["sessionspins"];
		if( ht.ContainsKey("sessionwon") )
			def.sessionwon = (double)ht["sessionwon"];
		if( ht.ContainsKey("sessionwagered") )
			def.sessionwagered = (double)ht["sessionwagered"];
		if( ht.ContainsKey("sessionTimeSeconds") )
			def.sessionTimeSeconds = (double)ht["sessionTimeSeconds"];
		if( ht.ContainsKey("curcredits") )
			def.curcredits = (double)ht["curcredits"];
		if( ht.ContainsKey("curbetamt") )
			def.curbetamt = (double)ht["curbetamt"];
		if( ht.ContainsKey("numAdClicks") )
			def.numAdClicks = (double)ht["numAdClicks"];
		if( ht.ContainsKey("coinin") )
			def.coinin = (double)ht["coinin"];
		if( ht.ContainsKey("coinout") )
			def.coinout = (double)ht["coinout"];
		
		return def;
	}

	public override string Url{get{ return urlString;}}
}

public class PurchaseDef : PostDef
{
	public static string urlString;

	public string purchaseTime;
	public string orderId;
	public string productId;
	public string purchaseToken;


	/// <summary>
	/// t_ is milliseconds since the Unix epoch and is stored only as formatted text.
	/// </summary>
	public PurchaseDef(	long t_,
	                   	string orderId_,
	                   	string productId_,
	                   	string purchaseToken_)
	{
		purchaseTime = unixToDateTime(t_);
		orderId = orderId_;
		productId = productId_;
		purchaseToken = purchaseToken_;
	}
	public PurchaseDef() {}

	public override System.Collections.Hashtable ToHash()
	{
		System.Collections.Hashtable ht = new System.Collections.Hashtable();
		ht.Add("time",purchaseTime );
		ht.Add("orderId", orderId);
		ht.Add("productId", productId);
		ht.Add("purchaseToken", purchaseToken);
		ht.Add("datatype",this.GetType().ToString());
		return ht;
	}

	/// <summary>
	/// Example: 1000 gives midnight on 1 January 1970 plus one second. The epoch has unspecified
	/// kind, and ToString uses the current culture's default format.
	/// </summary>
	static string unixToDateTime( long msSinceEpoch ){
		DateTime unixEpoch = new DateTime(1970, 1, 1);
		
		DateTime js_date = unixEpoch.AddMilliseconds( msSinceEpoch);

		return js_date.ToString();
	}

	/// <summary>
	/// All four fields are read as strings, including "time", which is kept as the text ToHash
	/// wrote.
	/// </summary>
	static public PurchaseDef Parse( System.Collections.Hashtable ht )
	{
		PurchaseDef def = new PurchaseDef();
		if( ht.ContainsKey("time") )
			def.purchaseTime = (string)ht["time"];
		if( ht.ContainsKey("orderId") )
			def.orderId = (string)ht["orderId"];
		if( ht.ContainsKey("productId") )
			def.productId = (string)ht["productId"];
		if( ht.ContainsKey("purchaseToken") )
			def.purchaseToken = (string)ht["purchaseToken"];
		
		return def;
	}



	public override string Url{get{ return urlString;}}
};

/// <summary>
/// Abstract message whose subclasses supply type, name, date and whether an in-app purchase is
/// needed.
/// </summary>
public abstract class MessageDef : System.IComparable
{
	public enum EType{ ET_invalid, ET_ad, ET_bonus, ET_settings };

	/// <summary>
	/// The 'new'-less declaration hides object.GetType for calls made through a MessageDef
	/// reference.
	/// </summary>
	public abstract MessageDef.EType GetType();
	public abstract string GetName();
	public abstract DateTime GetDateTime();

	public abstract bool RequiresIAP();
	
	protected MessageDef() {}
	
	/// <summary>
	/// Default is an empty array; subclasses override to list image names that must be loaded
	/// before showing the message.
	/// </summary>
	public virtual string[] GetImagesToLoad()
	{
		List<string> imagesToLoad = new List<string>();
		return imagesToLoad.ToArray();
	}

	/// <summary>
	/// Enum.Parse also accepts numeric strings such as "7", so the IsDefined check rejects numbers
	/// outside the enum. Both unknown names and out-of-range numbers come back as ET_invalid.
	/// </summary>
	public EType ParseType( string s )
	{
		EType type;
		try
		{
			type = (EType)Enum.Parse( typeof(EType), s );
		}
		catch( Exception )
		{
			return EType.ET_invalid;
		}
		if( !Enum.IsDefined( typeof( EType ), type ))
		{
			return EType.ET_invalid;
		}
		return type;
	}

	/// <summary>
	/// Orders messages by GetDateTime, so sorting puts the earliest first. A non-MessageDef
	/// argument throws InvalidCastException, and null throws when its date is read.
	/// </summary>
	public int CompareTo( object a )
	{
		MessageDef b = (MessageDef)a;
		return this.GetDateTime().CompareTo( b.GetDateTime() );
	}
}
