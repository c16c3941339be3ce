/*
 * Builds ad message definitions from parsed hashtables and answers the MessageDef queries about
 * them. The list overload of Parse passes each table to the single-table Parse, which starts from
 * the default constructor and overwrites only the keys that are present. After all keys are read,
 * any button named "buy" turns requireIAP on. GetImagesToLoad reports the background URL when one
 * is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdDef : MessageDef	
{
	public enum EADType
	{
        EAD_invalid = 0,
		EAD_inapp_menu = 1,		
        EAD_inapp = 2,
		EAD_informational = 3,
        EAD_outofcash = 4,
        EAD_install = 5
	}

	public string				name;
	public EType				aType;
	public EADType				subType;
    public List<ButtonDef>      buttonDefs;
    public List<TextDef>        textDefs;
	public string               bgUrl;
    public DateTime             runDate;
    public bool                 requireIAP;

	public AdDef() 		
	{
		name      = string.Empty;
		aType     = MessageDef.EType.ET_ad;
        buttonDefs= new List<ButtonDef>();
        textDefs  = new List<TextDef>();
        bgUrl     = string.Empty;
		subType   = EADType.EAD_invalid;
		// MaxValue stays the start date whenever the data supplies no "startdate".
		runDate   = System.DateTime.MaxValue;
        requireIAP= false;
    }

	/// <summary>
	/// The lists are stored by reference, not copied. subType stays invalid and requireIAP false
	/// until something changes them.
	/// </summary>
	public AdDef(string name_, string bgUrl_, List<ButtonDef> butDefs_, List<TextDef> textDefs_, System.DateTime runDate_) 		
	{
		name     = name_;
		aType    = MessageDef.EType.ET_ad;
        bgUrl    = bgUrl_;
        buttonDefs=butDefs_;
        textDefs = textDefs_;
		subType  = EADType.EAD_invalid;
		runDate  = runDate_;
        requireIAP = false;
    }

	public override string GetName()
	{
		return this.name;
	}

	public override EType GetType()
	{
		return this.aType;
	}

	public EADType GetSubType()
	{
		return this.subType;
	}
	public override DateTime GetDateTime()
	{
		return this.runDate;
	}

	public override bool RequiresIAP()
	{
		return this.requireIAP;
	}

	public static AdDef Parse(Hashtable ht)
	{
		AdDef adef = new AdDef();
		
        // Absent keys keep the constructor defaults. A present key whose value has another runtime
        // type makes the cast throw InvalidCastException.
        if (ht.ContainsKey("bgurl"))
		{
			adef.bgUrl = (string)ht["bgurl"];
		}

        if (ht.ContainsKey("buttons"))
        {
            ArrayList al    = (ArrayList)ht["buttons"];
            adef.buttonDefs = ButtonDef.Parse(al);
        }
        if (ht.ContainsKey("text"))
        {
            ArrayList al    = (ArrayList)ht["text"];
            adef.textDefs   = TextDef.Parse(al);
        }
		if (ht.ContainsKey("name"))
		{
			adef.name 	= (string)ht["name"];
		}
        if (ht.ContainsKey("reqiap"))
        {
            adef.requireIAP	= (bool)ht["reqiap"];
        }
		if (ht.ContainsKey("type"))
		{
            string  str = (string)ht["type"];
            // An unknown name makes Enum.Parse throw, and so does a null value. Either case falls
            // back to EAD_invalid.
            try
			{
                adef.subType = (EADType)Enum.Parse(typeof(EADType), str);
			}
			catch (Exception)
			{
                adef.subType = EADType.EAD_invalid;
			}
					 	
		}	
		if (ht.ContainsKey("startdate"))
		{
			// DateTime.Parse failures are not caught, so bad date text aborts this Parse and the
			// list Parse that called it.
			adef.runDate = DateTime.Parse((string)ht["startdate"]);
		}

        // ensure Buy buttons cause us to always request in-app purchases.
        foreach (ButtonDef bdef in adef.buttonDefs)
        {
            // The match is exact and case-sensitive, and it overrides a false "reqiap" value.
            if (bdef.buttonName == "buy")
            {
                adef.requireIAP = true;
                break;
            }   
        }
        return adef;
	}

	public static List<AdDef> Parse(ArrayList al)
	{
		List<AdDef> adList = new List<AdDef>();
		for (int i = 0; i < al.Count; i++)
		{
			Hashtable 	ht = (Hashtable)al[i];
			AdDef       adef = Parse(ht);
			adList.Add(adef);
		}
		return adList;
	}

    public override string[] GetImagesToLoad()
    {
		List<string>  items   = new List<string>();
        // The result is either an empty array or an array holding one URL.
        if (bgUrl != null && bgUrl != String.Empty)
            items.Add(bgUrl);
		return items.ToArray();
	}

}
