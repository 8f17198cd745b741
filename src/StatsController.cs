/*
 * Fills one level's stats panel from DataManagement at Start and again on each OnDataChanged
 * event, and unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsController : MonoBehaviour {
	public int level;
	public GameObject levelText, attemptText, jumpText, coinText, completeText;
	
	void Start () 
	{
		OnDataChanged();

		DataManagement.OnDataChanged += OnDataChanged;
	}
	
	void OnDestroy()
	{
		DataManagement.OnDataChanged -= OnDataChanged;
	}

	void OnDataChanged()
	{
		levelText.GetComponent<Text>().text = level.ToString();
		// level is 1-based, so level 1 reads index 0 of each per-level array.
		attemptText.GetComponent<Text>().text = DataManagement.dataManagement.totalAttempts[level - 1].ToString();
		jumpText.GetComponent<Text>().text = DataManagement.dataManagement.totalJumps[level - 1].ToString();
		// Levels 1, 5 and 12 show a dash instead of a coin count out of 6.
		if (level == 1 || level == 5 || level == 12) 
		{
			coinText.GetComponent<Text>().text = "-";
		}
		else 
		{
			coinText.GetComponent<Text>().text = DataManagement.dataManagement.totalCoins[level - 1].ToString() + "/6";
		}

		// levelCompleted counts finished levels: with 3 done, level 4 (next to play) and levels
		// 1–3 show completions, while level 5 and above have every stat replaced by dashes.
		if (DataManagement.dataManagement.levelCompleted == level - 1) 
		{
			completeText.GetComponent<Text>().text = DataManagement.dataManagement.totalCompleted[level - 1].ToString();
		}
		else if (DataManagement.dataManagement.levelCompleted < level)
		{
			attemptText.GetComponent<Text>().text = "--";
			jumpText.GetComponent<Text>().text = "--";
			coinText.GetComponent<Text>().text = "--";
			completeText.GetComponent<Text>().text = "--";
		}
		else 
		{
			completeText.GetComponent<Text>().text = DataManagement.dataManagement.totalCompleted[level - 1].ToString();
		}
	}
}
