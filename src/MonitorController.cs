/*
 * Displays frame rate and managed heap size on two text labels, refreshed every half second by a
 * coroutine that restarts itself after each update, while Update keeps a smoothed frame time.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class MonitorController : MonoBehaviour
{
	public GameObject FPS;
	public GameObject MEM; 

	TextMeshProUGUI FPSText;
	TextMeshProUGUI MEMText;

	float deltaTime;

	void Awake ()
	{
		FPSText = FPS.GetComponent<TextMeshProUGUI>();
		MEMText = MEM.GetComponent<TextMeshProUGUI>();

		run ();
	}

	void Update ()
	{
		// Exponential moving average taking 10% of each new frame: an average of 0.02 and a 0.03
		// frame give 0.021.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}

	void run ()
	{
		StartCoroutine (updateMonitor());
	}

	IEnumerator updateMonitor ()
	{
		yield return new WaitForSeconds (0.5f);

		float fps = 1.0f / deltaTime;
		FPSText.text = "FPS : " + fps.ToString ("f2");

		// Divides bytes by 1,048,576 to report mebibytes; false skips forcing a collection first.
		float memGC = System.GC.GetTotalMemory (false) / 1048576.0f;
		MEMText.text = "MEM : " + memGC.ToString ("f2");

		run ();
	}
}
