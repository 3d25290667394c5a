/*
 * Once on start, if experience is nonzero and xp reaches five times it, opens the
 * experience-earned overlay for the next level with (level + 1) × 1000 coins.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class ExperienceBonusManager : MonoBehaviour
{
	void Start ()
	{
		if (User.experience != 0 && User.xp >= User.experience * 5) {
			int nextLevelCoin = (User.experience + 1) * 1000;
			DashboardMainController.oac.openExperienceEarned (User.experience + 1, nextLevelCoin);
		}
	}
}
