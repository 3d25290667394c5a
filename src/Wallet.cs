/*
 * Static fields share purchase receipt strings and a video reward flag.
 */
using UnityEngine;

public class Wallet {
	public static string receipt;
	public static string receiptFailed;

	public static bool videoReward=false;
}
