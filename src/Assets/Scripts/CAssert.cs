/*
 * When the condition is false, Assert logs the message, pauses the editor and throws a private
 * exception.
 */
using UnityEngine;
using System;

public class CAssert {

	public static void Assert(bool condition) {
		Assert(condition, "Unknown");
	}

	public static void Assert(bool condition, string debugString) {
		if (!condition) {
			Debug.LogError(debugString);
			Debug.Break();
			throw new CAssertException();
		}
	}

	private class CAssertException : ApplicationException {
	}
}
