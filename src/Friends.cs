using System.Collections.Generic;

/// <summary>
/// The players of the last friends or best players list that the server sent, in its order.
/// </summary>
public class Friends {

	public static List<Friend> list = new List<Friend>();

	public static void rebuild(JSONObject players){
		list = new List<Friend>();
		for (int i = 0; i < players.Count; i++) {
			Friend f = new Friend();
			f.facebook_id = players[i]["facebook_id"].str;
			f.first_name = players[i]["first_name"].str;
			f.last_name = players[i]["last_name"].str;
			f.country = players[i]["country"].str;
			f.state = players[i]["state"].str;
			f.coins = (int)players[i]["coins"].n;
			f.experience = (int)players[i]["experience"].n;
			list.Add(f);
		}
	}
}
