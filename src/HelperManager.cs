/*
 * Keeps at most one helper object per column id, parented under CheckerHelperArea. Each one is
 * placed at the next free checker seat of its column, worked out from the column's current checker
 * count. build must run before the other methods, because it creates the dictionary they use.
 * removeAll slows and stops each helper's particles and destroys it two seconds later, so the
 * effect fades out rather than vanishing.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

public class HelperManager : MonoBehaviour
{
	private Dictionary<int, GameObject> cols;
	
	public GameObject CheckerHelperArea;
	public GameObject CheckerHelperPrefab;
	
	public HelperManager ()
	{
	}

	public void build ()
	{
		cols = new Dictionary<int, GameObject> ();
	}

	public void removeAll ()
	{
		foreach (KeyValuePair<int, GameObject> kvp in cols) {
			kvp.Value.GetComponent<ParticleSystem>().playbackSpeed = 2;
			kvp.Value.GetComponent<ParticleSystem>().Stop();
			Destroy(kvp.Value, 2);
		}
		
		cols.Clear ();
	}

	public void addHelper (int colid)
	{
		// Duplicates are ignored, so a second call for the same column leaves the first helper in
		// place.
		if (cols.ContainsKey (colid))
						return;
		GameObject chc = (GameObject)Instantiate (CheckerHelperPrefab, Vector3.zero, Quaternion.identity);
		chc.transform.SetParent(CheckerHelperArea.transform);
		cols.Add (colid, chc);
		chc.transform.localPosition = getPosition (colid);
	}

	public bool hasColid (int colid)
	{
		if (cols.ContainsKey (colid))
						return true;
		return false;
	}

	private Vector3 getPosition (int colid)
	{

		float f = 0;
				
		int netCol = Engine.getNetColId (colid);
				
		// The count is read when the helper is added, so later changes to the column do not move
		// it.
		int curSize = Game.cm [colid].Count;
				
		Vector3 v3 = CheckersManager.PointList [netCol];
				
		// Net columns 26 and 27 stack in opposite directions at a fixed 0.25 per checker. Any net
		// column outside 0 to 27 keeps the base point unchanged.
		if (netCol == 26) {
			v3.y += curSize * 0.25f;
		} else if (netCol == 27) {
			v3.y -= curSize * 0.25f;
		} else {
					
			// f is how much spacing shrinks when a column fits fewer than the clean amount.
			if (CheckersManager.MaxCheckerAmountPerColumn < CheckersManager.CleanCheckerAmountPerColumn) {
				f = CheckersManager.CheckerWidth - CheckersManager.ColHeight / CheckersManager.CleanCheckerAmountPerColumn;
			}
					
			if (f < 0)
				f = 0;
					
			// z counts the seats from the clean amount on, the marker's own included, e.g. clean 5
			// and 6 checkers gives z = 2; zero when the column is below it.
			int z = (curSize - (CheckersManager.CleanCheckerAmountPerColumn - 1));
			if (z < 0)
				z = 0;
					
			if (netCol >= 0 && netCol <= 11) {
				// Columns 0 to 11 grow downward and 12 to 23 upward; seats past the clean amount
				// are pulled back by z checker widths plus zipoffset, so they overlap.
				v3.y -= curSize * (CheckersManager.CheckerWidth - f) - z * (CheckersManager.CheckerWidth + CheckersManager.zipoffset);
			} else if (netCol >= 12 && netCol <= 23) {

				v3.y += curSize * (CheckersManager.CheckerWidth - f) - z * (CheckersManager.CheckerWidth + CheckersManager.zipoffset);
			}
		}
		return v3;
	}
}
