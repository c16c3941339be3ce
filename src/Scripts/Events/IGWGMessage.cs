/*
 * Declares a message that exposes type, name and subtype strings and a timestamp.
 */
using UnityEngine;
using System;

public interface IGWGMessage {
	
	string GetType();
	string GetName();
	string GetSubType();
	DateTime GetDateTime();

};
