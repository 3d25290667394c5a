
/// <summary>
/// A level's id, a float time and a coin amount, as plain public fields.
/// </summary>
public class Level {
	public string id;
	public float time;
	public int coins;
}
