/*
 * Turns a settings message from a parsed hashtable into a SettingsDef. Parse copies the raw
 * "settings" table, the name, the subtype and the start date, and the list overload does this for
 * each entry. The settings table is kept as-is, without looking inside it. RequiresIAP is always
 * false.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class SettingsDef : MessageDef	
{
	public enum ESDType
	{
		ESD_invalid = 0,
        ESD_global // global settings.
	}

	public string          name;
	public EType		   bType;
	public DateTime        runDate;
	public ESDType         subType;

    /// <summary>
    /// This stays null when the source table has no "settings" key.
    /// </summary>
    public Hashtable       settings;

    public SettingsDef() 	
	{
		name        = String.Empty;
		bType       = MessageDef.EType.ET_settings;
        subType     = ESDType.ESD_invalid;
		runDate     = System.DateTime.MaxValue;
    }

	public SettingsDef(string name_) 	
	{
		name        = name_;
		bType       = MessageDef.EType.ET_settings;
		subType     = ESDType.ESD_invalid;
        runDate     = System.DateTime.MaxValue;
    }

    public SettingsDef MakeCopy()
    {
        // The clone shares the same settings Hashtable, so edits through the copy also show in the
        // original.
        SettingsDef sdef    = (SettingsDef)this.MemberwiseClone();
        return sdef;
    }

	public override string GetName()
	{
		return this.name;
	}

	public override EType GetType()
	{
		return this.bType;
	}

	public override DateTime GetDateTime()
	{
		return this.runDate;
	}

	public override bool RequiresIAP()
	{
		return false;
	}

	public ESDType GetSubType()
	{
		return this.subType;
	}
	public static SettingsDef Parse(Hashtable ht)
	{
		SettingsDef	sdef    = new SettingsDef();

        if (ht.ContainsKey("settings"))
        {
            sdef.settings   = (Hashtable)ht["settings"];
        }
        if (ht.ContainsKey("name"))
        {
            sdef.name 	= (string)ht["name"];
        }
        if (ht.ContainsKey("type"))
        {
            try
            {
                // An unknown name throws and falls back to ESD_invalid. Numeric text such as "5"
                // parses but fails IsDefined, which gives the same result.
                sdef.subType = (ESDType)Enum.Parse(typeof(ESDType), (string)ht["type"]);
            }
            catch (Exception)
            {
                sdef.subType = ESDType.ESD_invalid;
            }
            if (!Enum.IsDefined(typeof(ESDType), sdef.subType))
                sdef.subType = ESDType.ESD_invalid;				
        }
        if (ht.ContainsKey("startdate"))
        {
            // Without "startdate" the date stays MaxValue. Bad date text throws and is not caught.
            sdef.runDate = DateTime.Parse((string)ht["startdate"]);
        }
        return sdef;
	}

	public static List<SettingsDef> Parse(ArrayList al)
	{
		List<SettingsDef> settingsList = new List<SettingsDef>();
		for (int i = 0; i < al.Count; i++)
		{
			Hashtable ht = (Hashtable)al[i];
			SettingsDef sdef = Parse(ht);
			settingsList.Add(sdef);
		}
		return settingsList;
	}
}
