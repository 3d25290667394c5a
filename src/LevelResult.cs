
/// <summary>
/// A game's outcome; ResultController matches winnerUser against Game.userType to choose winnerxp
/// or loserxp.
/// </summary>
public class LevelResult {
	public int winnerUser;
	public int winnerUserCoins;
	public int loserUserCoins;
	public int levelCoins;
	public bool hasWinnerGammon;
	public bool canRematch;
	public string levelid;
	public bool hasGameDoubled;
	public int winnerxp;
	public int loserxp;
}
