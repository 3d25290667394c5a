using System.Collections.Generic;
using UnityEngine;

#if (UNITY_ANDROID || UNITY_IOS)
using UnityEngine.Analytics;
#endif	

public class Game
{
	public delegate void onCheckerMoveEvent();
	public static event onCheckerMoveEvent onCheckerMove;

	public static string state;
	public static string id;
	public static int roundUser;
	public static string dtype;

	public static int userType;

	public static Level level;
	public static Opponent opponent;
	public static LevelResult levelResult;
	public static JSONObject cm;
	public static JSONObject dm;
	public static Texture2D scenetexture;

	public static bool isRecovered = false;

	public static float wastedRoundTime = 0;
	public static float wastedDoubleTime = 0;

	public static bool dicePlayed = false;

	public static string doubleRequestType = "none";

	public static int doublingRequestTime = 0;
	public static int doubleAmount = 0;
	public static int allAmount = 0; 

	public static List<int> dices = new List<int>();
	public static List<List<Move>> savedMovePacks = new List<List<Move>>();

	public static int newLevelCoins = 0;
	public static bool aUserLeftTheGame = false;

	public static JSONObject dmrequestData = null;

	public static void buildResult()
	{
		if (userType == levelResult.winnerUser) {
			
			User.oldCoins = User.coins;
			User.coins = levelResult.winnerUserCoins;

			opponent.oldCoins = opponent.coins;
			opponent.coins = levelResult.loserUserCoins;


		} else {

			User.oldCoins = User.coins;
			User.coins = levelResult.loserUserCoins;

			opponent.oldCoins = opponent.coins;
			opponent.coins = levelResult.winnerUserCoins;
		}
	}

	public static void buildDices()
	{
		dices.Clear();
		for (int i = 0; i < dm.Count; i++) {
			dices.Add ((int)dm[i].n);
		}
	}

	public static bool isRoundUser()
	{
		if (roundUser == userType) {
			return true;
		}

		return false;
	}

	public static void reset()
	{
		savedMovePacks = new List<List<Move>> ();
	}

	public static void undoPlayed()
	{
		if (savedMovePacks.Count > 0) {
			List<Move> movepack = savedMovePacks [savedMovePacks.Count - 1];

			foreach (Move move in movepack) {

				int index = 0;

				for (int i = 0; i < cm.Count; i++) {
					for (int j = 0; j < cm [i].Count; j++) {
						int checkerid = (int)cm [i] [j].n;
						if (checkerid == move.checkerid) {
							index = j;
							break;
						}
					}
				}
				cm[move.to].list.RemoveAt(index);
				cm[move.from].list.Add(new JSONObject(move.checkerid));

				if (move.dice != -1) {
					dices.Add (move.dice);
				}
			}

			savedMovePacks.RemoveAt (savedMovePacks.Count - 1);
		}

		onCheckerMove.Invoke ();
	}

	public static void played(List<Move> movepack)
	{
		foreach (Move move in movepack) {
			int index = 0;

			for (int i = 0; i < cm.Count; i++) {
				for (int j = 0; j < cm [i].Count; j++) {
					int checkerid = (int)cm [i] [j].n;
					if (checkerid == move.checkerid) {
						index = j;
						break;
					}
				}
			}
			cm[move.from].list.RemoveAt(index);
			cm[move.to].list.Add(new JSONObject(move.checkerid));

			if (move.dice != -1) {
				dices.Remove (move.dice);
			}
		}

		savedMovePacks.Add (movepack);

		onCheckerMove.Invoke ();
	}

	public static void testPlay(List<Move> movepack,JSONObject _cm,List<int> _dices)
	{
		foreach (Move move in movepack) {
			int index = 0;

			for (int i = 0; i < _cm.Count; i++) {
				for (int j = 0; j < _cm [i].Count; j++) {
					int checkerid = (int)_cm [i] [j].n;
					if (checkerid == move.checkerid) {
						index = j;
						break;
					}
				}
			}
			_cm[move.from].list.RemoveAt(index);
			_cm[move.to].list.Add(new JSONObject(move.checkerid));

			if (move.dice != -1) {
				_dices.Remove (move.dice);
			}
		}
	}

	public static List<List<Move>> getMovesPack()
	{
		List<List<Move>> movesPack = Engine.calculateMoves (cm, dices,userType);

		bool custom = false;

		//clean not valid moves in double dices
		if ((dices.Count == 2) && (dices[0] != dices[1])) {
			
			List<List<Move>> goodPack = new List<List<Move>> ();

			foreach (List<Move> movepack in movesPack) {

				//clone
				List<int> _dices = new List<int>(dices);

				JSONObject _cm = cm.Copy();

				testPlay (movepack, _cm,_dices);

				List<List<Move>> _movesPack = Engine.calculateMoves(_cm,_dices,userType);

				if (_movesPack.Count > 0) {
					goodPack.Add (movepack);
				}

			}

			if ((goodPack.Count == 0) && (!Engine.hasHomeFilled(cm,userType))) {
				custom = true;
			}

			if (goodPack.Count > 0) {
				movesPack = goodPack;
			}
		}
		//<-- clean not valid moves in double dices


		//clean double sticking at mid-bar
		if (custom && (movesPack.Count == 2)) {
			if (movesPack[0][0].dice > movesPack[1][0].dice) {
				movesPack.RemoveAt(1);
			} else if (movesPack[0][0].dice < movesPack[1][0].dice) {
				movesPack.RemoveAt(0);
			}
		}
		//<--- clean double sticking at mid-bar

		return movesPack;
	}
}
