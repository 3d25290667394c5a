/*
 * Static helpers for auth-key suffixing, random strings, coin labels carrying TextMeshPro sprite
 * tags, and device checks.
 */
using UnityEngine;

public class GameUtils {

	private const string glyphs = "abcdefghijklmnopqrstuvwxyz0123456789";

	/// <summary>
	/// Appends "_" and a weighted count of the letters a, b, c and y; "abc" gives "abc_6".
	/// </summary>
	public static string getSaltedAuthkey(string at)
	{
		string input = at;

		int checkSum = 0;

		for (int i = 0; i < input.Length; i++) {
			if (input.Substring (i, 1) == "a") {
				checkSum += 3;
			}
			if (input.Substring (i, 1) == "b") {
				checkSum += 2;
			}
			if (input.Substring (i, 1) == "c") {
				checkSum += 1;
			}
			if (input.Substring (i, 1) == "y") {
				checkSum += 4;
			}
		}

		return input + "_" + checkSum;
	}

	public static string getRandomString(int min,int max)
	{
		string builder = string.Empty;
		// Unity's integer Random.Range excludes max, so length runs from min to max-1.
		int randLength = Random.Range (min, max);

		for (int i = 0; i < randLength; ++i) {
			builder += glyphs[Random.Range(0, glyphs.Length)];
		}

		return builder;
	}

	public static string formatUserCoin(int coinamount)
	{
		string res = string.Empty;

		if (coinamount < 0) {
			coinamount = 0;
		}

		// Below one million the amount gets group separators; from one million up it is shown in
		// millions with up to two decimals, so 2,500,000 becomes 2.5M.
		if (coinamount < 1000000) {
			res = "<sprite=3>" + coinamount.ToString ("#,##0");
		} else {
			float _amount = ((float)coinamount) / 1000000.0f;

			res = "<sprite=3>" + _amount.ToString ("0.##") + "M";
		}

		return res;
	}

	public static string formatLevelCoin(int coinamount)
	{
		string res = string.Empty;

		if (coinamount < 0) {
			coinamount = 0;
		}

		if (coinamount < 1000000) {
			res = "<sprite=2>" + coinamount.ToString("#,##0");
		} else {
			float _amount = ((float)coinamount) / 1000000.0f;

			res = "<sprite=2>" + _amount.ToString ("0.##") + "M";
		}

		return res;
	}

	public static bool isIpad()
	{
		return SystemInfo.deviceModel.Contains ("iPad");
	}

	public static bool isOldIPhone()
	{
		return false;
	}
}
