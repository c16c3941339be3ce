using UnityEngine;

/// <summary>
/// Keeps the player's values in PlayerPrefs (a 64-bit value as its low 32 bits under the key and its high 32 bits
/// under key + "_hi", so a 32-bit read of a small value sees it) and records the player's game-center scores locally.
/// </summary>
public class CALRERAGameCenter : MonoBehaviour {

	const string	cHighSuffix		= "_hi";
	const string	cBiggestWinKey	= "GameCenterBiggestWin";
	const string	cCoinInKey		= "GameCenterCoinIn";
	const string	cCoinOutKey		= "GameCenterCoinOut";

	public static bool HasKey64(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static long GetInt64(string key, long defaultValue) {
		if (!PlayerPrefs.HasKey(key)) {
			return defaultValue;
		}
		return ((long)PlayerPrefs.GetInt(key + cHighSuffix) << 32) | (uint)PlayerPrefs.GetInt(key);
	}

	public static void SetInt64(string key, long value) {
		PlayerPrefs.SetInt(key, (int)(value & 0xFFFFFFFF));
		PlayerPrefs.SetInt(key + cHighSuffix, (int)(value >> 32));
	}

	public static void DeleteKey64(string key) {
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.DeleteKey(key + cHighSuffix);
	}

	public static bool HasKey32(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static int GetInt32(string key, int defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt32(string key, int value) {
		PlayerPrefs.SetInt(key, value);
	}

	public static bool GetBool(string key, bool defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public static void SetBool(string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	//! The leaderboard of credits in and out.
	public void PostCreditsInOut(long coinIn, long coinOut) {
		SetInt64(cCoinInKey, coinIn);
		SetInt64(cCoinOutKey, coinOut);
	}

	//! True when the win beats the biggest win posted so far (which it then becomes).
	public bool PostBigWin(long win) {
		if (win <= GetInt64(cBiggestWinKey, 0)) {
			return false;
		}
		SetInt64(cBiggestWinKey, win);
		return true;
	}
}
