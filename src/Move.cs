using UnityEngine;

/// <summary>
/// One checker move: the die it uses (-1 for a hit checker sent to the bar) and its columns.
/// </summary>
public class Move {
	public int dice;
	public int checkerid;
	public int from;
	public int to;

	public void print(){
		Debug.Log("move checker " + checkerid + " from " + from + " to " + to + " with " + dice);
	}
}
