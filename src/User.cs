/*
 * Static fields hold the current player's profile, coins, experience and daily bonus values,
 * shared across the game; state starts as awaiting.
 */
using UnityEngine;

public class User {
	public static string facebook_id;
	public static string first_name;
	public static string last_name;
	public static string state="awaiting";
	public static string country;
	public static int coins;
	public static int experience;
	public static int xp;
	public static int tbonustime;

	public static int st;
	public static int oldCoins;

	public static int dailyBonusDice1;
	public static int dailyBonusDice2;
	public static int dailyBonusAmount;

	public static bool hasDirectMatch;
	public static bool hasDirectMatchAccepted;

	public static int coinsBoughtAmount;
}
