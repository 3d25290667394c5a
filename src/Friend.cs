
/// <summary>
/// One player's fields as Friends.rebuild fills them from a server list entry.
/// </summary>
public class Friend {
	public string facebook_id;
	public string first_name;
	public string last_name;
	public string country;
	public string state;
	public int coins;
	public int experience;
}
