
/// <summary>
/// The opponent's profile fields, with oldCoins kept beside the current coins.
/// </summary>
public class Opponent {
	public string facebook_id;
	public string first_name;
	public string last_name;
	public string country;
	public int coins;
	public int oldCoins;
	public int experience;
}
