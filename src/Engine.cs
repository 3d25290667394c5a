/*
 * Generates legal backgammon moves for one player on a 28-column board. Columns 0–23 are points,
 * 24 and 25 hold hit checkers of types 0 and 1, and 26 and 27 hold their borne-off checkers.
 * calculateMoves takes the top checker of each owned column, asks getMovePackViaDice for each die,
 * and pairs every move with any hit it causes. getNextColId, canCollectable and hasHomeFilled
 * decide targets and bearing off, and CheckersManager.checkerList gives each checker id's owner
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class Engine
{
	//--- static funcs --->
	public static List<List<Move>> calculateMoves(JSONObject cm,List<int> dices,int userType)
	{
		List<int> ownedCheckers = getOwnedCheckers(cm,userType);

		List<Move> movewaitingRoom = new List<Move>();

		foreach (int dice in dices) {
			List<Move> moves = getMovePackViaDice(dice,ownedCheckers,cm,userType);

			foreach (Move move in moves) {
				movewaitingRoom.Add(move);
			}
		}


		List<List<Move>> movesPack = new List<List<Move>>();

		foreach (Move m in movewaitingRoom) {
			List<Move> movePack = new List<Move>();

			movePack.Add(m);

			Move cm_move = getCrackMove(m,cm);

			if (cm_move.dice != 0) {
				movePack.Add(cm_move);
			}

			movesPack.Add(movePack);
		}

		return movesPack;
	}

	/// <summary>
	/// A hit needs exactly one checker on the target whose type differs from the checker at index 0
	/// of the source column. That checker goes to its owner's bar (24 for type 0, 25 for type 1),
	/// and dice -1 marks the move as using no die.
	/// </summary>
	public static Move getCrackMove(Move move,JSONObject cm)
	{
		Move retMove = new Move();

		if (cm[move.to].Count == 1) {
			int that_checkerid = (int) cm[move.to][0].n;
			int this_checkerid = (int) cm[move.from][0].n;

			if (CheckersManager.checkerList[that_checkerid].type != CheckersManager.checkerList[this_checkerid].type) {
				retMove.checkerid = that_checkerid;
				retMove.dice = -1;
				retMove.from = move.to;

				if (CheckersManager.checkerList[that_checkerid].type == 0) {
					retMove.to = 24;
				} else {
					retMove.to = 25;
				}
			}
		}

		return retMove;
	}

	public static List<Move> getMovePackViaDice(int dice,List<int> ownedCheckers,JSONObject cm,int userType)
	{
		List<Move> moves = new List<Move>();

		bool isMidBar = false;
		int midBarColId = (userType == 0) ? 24 : 25;

		// While the player's bar is non-empty, only its last checker may move, so the shared owned
		// list is replaced by that single id.
		if (cm[midBarColId].Count > 0) {
			isMidBar = true;
			int lastCheckerID = (int) cm[midBarColId].list.Last().n;
			ownedCheckers.Clear();
			ownedCheckers.Add(lastCheckerID);
		}

		if (isMidBar) {
			List<int> puttableCols = getPuttableCols(cm,userType);

			// puttableCols holds die values, so entry lands on column dice-1 for type 0 (die 3
			// gives column 2) and 24-dice for type 1 (die 3 gives column 21).
			if (puttableCols.Contains(dice)) {
				Move move = new Move();
				move.dice = dice;
				move.checkerid = ownedCheckers[0];
				move.from = getColIdByCheckerID(ownedCheckers[0],cm);
				if (userType == 0) {
					move.to = dice - 1;
				} else {
					move.to = 24 - dice;
				}
				moves.Add(move);
			}

		} else {
			
			foreach (int checkerid in ownedCheckers) {

				int nextcolid = getNextColId(dice, checkerid, cm, userType);

				if (nextcolid != -100) {
					Move move = new Move();
					move.dice = dice;
					move.checkerid = checkerid;
					move.to = nextcolid;
					move.from = getColIdByCheckerID (checkerid, cm);

					moves.Add(move);
				}
			}

		}

		return moves;
	}

	/// <summary>
	/// Returns -100 when no move exists. Type 0 moves up and bears off to 26, and type 1 moves down
	/// and bears off to 27. A target is open when it is empty, holds one checker of either side, or
	/// is led by an own checker. For example, type 0 at column 20 with die 5 reaches 25, so only
	/// the bear-off check remains.
	/// </summary>
	public static int getNextColId(int dice,int checkerid,JSONObject cm,int userType)
	{
		int colid = -100;

		if (userType == 0) {
			int to_colid = getColIdByCheckerID (checkerid, cm) + dice;

			if (to_colid > 23) {
				if (canCollectable (cm, userType, dice, checkerid)) {
					colid = 26;
				}
			} else if ((to_colid >= 0) && (to_colid <= 23)) {

				if (cm [to_colid].Count > 0) {
					int host_checkerid = (int)cm [to_colid] [0].n;
					if ((cm [to_colid].Count == 1) || (CheckersManager.checkerList [host_checkerid].type == userType)) {
						colid = to_colid;
					}
				} else {
					colid = to_colid;
				}
			}

		} else if (userType == 1) {
			int to_colid = getColIdByCheckerID (checkerid, cm) - dice;

			if (to_colid < 0) {
				if (canCollectable (cm, userType, dice, checkerid)) {
					colid = 27;
				}
			} else if ((to_colid >= 0) && (to_colid <= 23)) {

				if (cm [to_colid].Count > 0) {
					int host_checkerid = (int)cm [to_colid] [0].n;
					if ((cm [to_colid].Count == 1) || (CheckersManager.checkerList [host_checkerid].type == userType)) {
						colid = to_colid;
					}
				} else {
					colid = to_colid;
				}
			}
		}

		return colid;
	}

	/// <summary>
	/// Requires every own checker home. An exact roll passes (type 0 at column 20 with die 4, type
	/// 1 at column 2 with die 3). Any other roll passes only if no own checker lies farther back:
	/// below col_id for type 0, above it for type 1.
	/// </summary>
	public static bool canCollectable(JSONObject cm,int userType,int dice,int checkerid)
	{
		bool isCollectable = true;

		if (!hasHomeFilled (cm, userType)) {
			isCollectable = false;
			return isCollectable;
		}

		int col_id = getColIdByCheckerID(checkerid,cm);

		if (userType == 0) {

			if ((24 - col_id) == dice) {
				isCollectable = true;
			} else {
				for (int colid = 0; colid < col_id; colid++) {
					if (cm [colid].Count > 0) {
						int hostcheckerid = (int)cm [colid] [0].n;
						if (CheckersManager.checkerList [hostcheckerid].type == userType) {
							isCollectable = false;
							break;
						}
					}
				}
			}


		} else if (userType == 1) {

			if ((dice - 1) == col_id) {
				isCollectable = true;
			} else {
				for (int colid = 23; colid > col_id; colid--) {
					if (cm [colid].Count > 0) {
						int hostcheckerid = (int)cm [colid] [0].n;
						if (CheckersManager.checkerList [hostcheckerid].type == userType) {
							isCollectable = false;
							break;
						}
					}
				}
			}

		}

		return isCollectable;
	}

	/// <summary>
	/// Home is 18–23 for type 0 and 0–5 for type 1. The check fails if any other point's first
	/// checker is own or the player's bar is non-empty.
	/// </summary>
	public static bool hasHomeFilled(JSONObject cm,int userType)
	{
		bool isHomeFilled = true;

		if (userType == 0) {
			for (int colid = 0; colid <= 17; colid++) {
				if (cm [colid].Count > 0) {
					int checkerid = (int)cm [colid] [0].n;
					if (CheckersManager.checkerList [checkerid].type == userType) {
						isHomeFilled = false;
						break;
					}
				}
			}

			if (cm[24].Count > 0) {
				isHomeFilled = false;
			}

		} else if (userType == 1) {

			for (int colid = 6; colid <= 23; colid++) {
				if (cm [colid].Count > 0) {
					int checkerid = (int)cm [colid] [0].n;
					if (CheckersManager.checkerList [checkerid].type == userType) {
						isHomeFilled = false;
						break;
					}
				}
			}

			if (cm[25].Count > 0) {
				isHomeFilled = false;
			}
		}

		return isHomeFilled;
	}

	/// <summary>
	/// Returns die values, not column ids, for entry points with fewer than two checkers or led by
	/// an own checker; type 0 column 4 yields 5, and type 1 column 19 yields 5.
	/// </summary>
	public static List<int> getPuttableCols(JSONObject cm,int userType)
	{
		List<int> cols = new List<int>();

		if (userType == 0) {
			for (int colid = 0; colid <= 5; colid++) {
				if (cm [colid].Count < 2) {
					cols.Add (colid + 1);
				} else {
					int checkerid = (int)cm [colid] [0].n;
					if (CheckersManager.checkerList [checkerid].type == userType) {
						cols.Add (colid + 1);
					}
				}
			}

		} else if (userType == 1) {
			for (int colid = 18; colid <= 23; colid++) {
				if (cm [colid].Count < 2) {
					cols.Add (24 - colid);
				} else {
					int checkerid = (int)cm [colid] [0].n;
					if (CheckersManager.checkerList [checkerid].type == userType) {
						cols.Add (24 - colid);
					}
				}
			}
		}

		return cols;
	}

	/// <summary>
	/// Reads the last checker of each point and both bars; borne-off columns are skipped.
	/// </summary>
	public static List<int> getOwnedCheckers(JSONObject cm,int userType)
	{
		List<int> res = new List<int> ();

		for (int colid = 0; colid <= 25; colid++) {
			if (cm [colid].Count > 0) {
				int checkerid = (int)cm [colid] [cm [colid].Count-1].n;
				if (CheckersManager.checkerList [checkerid].type == userType) {
					res.Add (checkerid);
				}
			}
		}

		return res;
	}

	/// <summary>
	/// Returns -1 when the id is absent.
	/// </summary>
	public static int getColIdByCheckerID(int checkerid,JSONObject cm)
	{
		int colid = -1;

		for (int i = 0; i <= 27; i++) {
			
			for (int j = 0; j < cm[i].Count; j++) {
				if (checkerid == (int) cm [i] [j].n) {
					colid = i;
					break;
				}
			}
		}

		return colid;
	}

	public static void printMovesPack(List<List<Move>> movespack)
	{
		foreach (List<Move> movepack in movespack) {

			printMovePack (movepack);
		}
	}

	/// <summary>
	/// Prints only the first move of a pack, not its hit move.
	/// </summary>
	public static void printMovePack(List<Move> movepack)
	{
		movepack [0].print ();
	}

	/// <summary>
	/// Requires an array of exactly 28 columns whose entries are all numbers.
	/// </summary>
	public static bool validate(JSONObject cm)
	{
		bool ret = true;

		if ((!cm.IsArray) || (cm.Count != 28)) {
			ret = false;
			return ret;
		}

		for (int i = 0; i <= 27; i++) {
			for(int j = 0; j < cm[i].Count; j++) {
				if (!cm[i][j].IsNumber) {
					ret = false;
					break;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Uses Game.userType, not a parameter. For type 1, points mirror as 23-colid (0 and 23 swap),
	/// and the bar pair and the borne-off pair each swap.
	/// </summary>
	public static int getNetColId(int colid)
	{
		int col_id;

		if (Game.userType == 0) {
			col_id = colid;
		} else {
			if (colid == 24) {
				col_id = 25;
			} else if (colid == 25) {
				col_id = 24;
			} else if (colid == 26) {
				col_id = 27;
			} else if (colid == 27) {
				col_id = 26;
			} else {
				col_id = 23 - colid;
			}
		}

		return col_id;
	}

	public static bool allCheckersCollected(JSONObject cm,int userType)
	{
		bool ret = false;

		int homeColId = (userType == 0) ? 26 : 27;
		if(cm[homeColId].Count == 15) {
			ret = true;
		}

		return ret;
	}
	//<--- static funcs ---
}
