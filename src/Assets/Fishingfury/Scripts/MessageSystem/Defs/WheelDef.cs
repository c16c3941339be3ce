/*
 * Holds a wheel's caption, name, type text, background URL and buttons. Unlike the other defs, it
 * does not derive from MessageDef and has no Parse.
 */
using System;
using System.Collections.Generic;

public class WheelDef 	
{
	public string				caption;
	public string				name;
	public string				aType;
	public List<ButtonDef>      buttonDefs;
	public string               bgUrl;
	public WheelDef() 		
	{
		caption    = name      = bgUrl       = aType    = String.Empty;
        buttonDefs = new List<ButtonDef>();
	}

	public WheelDef(string name_, string aType_, string bgUrl_, List<ButtonDef> butDefs_) 		
	{
		// This constructor leaves caption null.
		name     = name_;
		aType    = aType_;
		bgUrl    = bgUrl_;
		buttonDefs=butDefs_;
	}
}
