/*
 * Builds bonus message definitions (freebie, wheel, out-of-cash) from parsed hashtables and
 * answers the MessageDef queries about them. The list Parse runs each table through the
 * single-table Parse. That Parse fills a default instance only from keys that exist and converts
 * numbers that arrive as double into int or long. MakeCopy gives a shallow clone without the
 * texture. GetImagesToLoad reports the background URL when one is set, and RequiresIAP is always
 * false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusDef : MessageDef	
{
	public enum EBDType
	{
		EBD_invalid   = 0,
		EBD_freebie	  = 1,
		EBD_wheel     = 2,
        EBD_outofcash = 3
	}

    public bool                 loadtexture;
    public bool                 adreward;
    public int                  timestorun;
	public string               name;
	public string               frequency;
	public EType				bType;
	public EBDType				subType;
	public string				caption;
	public long					amount;
    public long                 multiplier;
	public DateTime				runDate;
    /// <summary>
    /// The field initializers create these lists, so both constructors start with empty ones. Parse
    /// replaces them when "buttons" or "text" is present.
    /// </summary>
    public List<ButtonDef>      buttonDefs = new List<ButtonDef>();
    public List<TextDef>        textDefs = new List<TextDef>();
	public Texture2D		    texture2d;
    public string               bgUrl;
    public List<long>           amountList;

    public BonusDef() 		
	{
		name      = String.Empty;
        adreward  = false; 
		bType     = MessageDef.EType.ET_bonus;
		subType   = EBDType.EBD_invalid;
		caption   = String.Empty;
		amount    = 0;
		runDate   = System.DateTime.MaxValue;
        amountList=new List<long>();
        loadtexture = false;
        // multiplier, frequency and bgUrl keep their defaults here: 0, null and null.
        timestorun  = 0;
    }

	public BonusDef(string name_, string caption_, long amount_, long multiplier_, DateTime runDate_) 		
	{
		name     = name_;
        adreward = false;
		bType    = MessageDef.EType.ET_bonus;
		caption  = caption_;
        subType  = EBDType.EBD_invalid;
		amount   = amount_;
        multiplier = multiplier_;
		runDate  = runDate_;
        loadtexture = false;
        timestorun  = 0;
        // bgUrl and frequency stay null with this constructor.
        amountList=new List<long>();
    }

    public BonusDef MakeCopy()
    {
        // MemberwiseClone is shallow, so the copy shares buttonDefs, textDefs and amountList with
        // the original, and a change to a list through either object shows in both. Only texture2d
        // is cleared on the copy.
        BonusDef bdef    = (BonusDef)this.MemberwiseClone();
        bdef.texture2d   = null;
        return bdef;
    }

	public override string GetName()
	{
		return this.name;
	}

	public override EType GetType()
	{
		return this.bType;
	}

	public EBDType GetSubType()
	{
		return this.subType;
	}

	public override DateTime GetDateTime()
	{
		return this.runDate;
	}

	public override bool RequiresIAP()
	{
		return false;
	}

	public static BonusDef Parse(Hashtable ht)
	{
		BonusDef	bdef= new BonusDef();

        if (ht.ContainsKey("bgurl"))
        {
            bdef.bgUrl  = (string)ht["bgurl"];
            // loadtexture is read only when a background URL is given; without "bgurl" it stays
            // false.
            if (ht.ContainsKey("loadtexture"))
                bdef.loadtexture    = (bool)ht["loadtexture"];
        }
        if (ht.ContainsKey("buttons"))
        {
            ArrayList  al   = (ArrayList)ht["buttons"];
            bdef.buttonDefs = ButtonDef.Parse(al);
        }

        if (ht.ContainsKey("text"))
        {
            ArrayList  al   = (ArrayList)ht["text"];
            bdef.textDefs   = TextDef.Parse(al);
        }

        if (ht.ContainsKey("name"))
        {
            bdef.name 	= (string)ht["name"];
        }
        if (ht.ContainsKey("adreward"))
        {
            bdef.adreward 	= (bool)ht["adreward"];
        }
        if (ht.ContainsKey("timestorun"))
        {
            // Numeric values must be boxed doubles and are truncated, so 3.7 becomes 3. Any other
            // boxed type throws InvalidCastException.
            bdef.timestorun = (int)(double)ht["timestorun"];
        }

        if (ht.ContainsKey("caption"))
        {
            bdef.caption = (string)ht["caption"];
        }
        if (ht.ContainsKey("amount"))
        {
            bdef.amount = (long)(double)ht["amount"];
        }
        if (ht.ContainsKey("amountlist"))
        {
            ArrayList    al  = (ArrayList)ht["amountlist"];
            for (int i=0;i<al.Count;i++)
            {
                // Entries whose runtime type is not double are skipped instead of failing, so
                // ["x", 250.0] gives a list holding only 250.
                if (al[i].GetType() == typeof(double))
                {
                    bdef.amountList.Add((long)(double)al[i]);
                }
            }
        }
        if (ht.ContainsKey("frequency"))
        {
            bdef.frequency = (string)ht["frequency"];
        } 
        if (ht.ContainsKey("multiplier"))
		{
			bdef.multiplier = (long)(double)ht["multiplier"];
		}
        if (ht.ContainsKey("type"))
        {
            try
            {
                bdef.subType = (EBDType)Enum.Parse(typeof(EBDType), (string)ht["type"]);
            }
            catch (Exception)
            {
                bdef.subType = EBDType.EBD_invalid;
            }
            // Enum.Parse also accepts numeric text, so "9" parses to an undefined value. This
            // check resets such a value to EBD_invalid.
            if (!Enum.IsDefined(typeof(EBDType), bdef.subType))
				bdef.subType = EBDType.EBD_invalid;				
        }
        if (ht.ContainsKey("startdate"))
        {
            // Malformed date text throws FormatException, which is not caught here.
            bdef.runDate = DateTime.Parse((string)ht["startdate"]);
        }
        if (ht.ContainsKey("text"))
        {
            ArrayList   al  = (ArrayList)ht["text"]; 
            bdef.textDefs   = TextDef.Parse(al);
        }
        return bdef;
	}

	public static List<BonusDef> Parse(ArrayList al)
	{
		List<BonusDef> bonusList = new List<BonusDef>();
		for (int i = 0; i < al.Count; i++)
		{
			Hashtable ht = (Hashtable)al[i];
			BonusDef bonus = Parse(ht);
			bonusList.Add(bonus);
		}
		return bonusList;
	}

    public override string[] GetImagesToLoad()
    {
        List<string>  items   = new List<string>();
        if (bgUrl != null && bgUrl != String.Empty)
            items.Add(bgUrl);
        return items.ToArray();
    }
}
