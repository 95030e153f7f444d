/*
 * Computes the run score each LateUpdate once the camera intro is done, outside the main menu. The
 * score is forward distance plus bonuses for passing traffic, and the label is refreshed with it.
 * AddScore pays more for closer passes, shows floating points, and at the maximum spawns a bonus
 * coin. The best score is kept in PlayerPrefs and only ever rises.
 */
using UnityEngine;
using System.Collections;

internal sealed class ScoreManager : MonoBehaviour
{
	private const int maxTrafficScore = 100;
	private const float minPosDifference = 1.4f;
	private const float maxPosDifference = 2.4f;
	/// <summary>
	/// One bonus point per 0.01 units of sideways gap: (2.4 - 1.4) / 100.
	/// </summary>
	private const float unitDistance = (maxPosDifference - minPosDifference) / maxTrafficScore;
	
	private static ScoreManager instance;
	
	private int trafficPassingScore;
	private bool isScoreSaved;

	[SerializeField]
	private UILabel scoreLabel;
	[SerializeField]
	private GameObject trafficPointPrefab;
	[SerializeField]
	private GameObject scoreCoinPrefab;
	[SerializeField]
	private float[] trafficPointsXPos;
	
	private int currentScore;

	[SerializeField]
	private UILabel bestScoreLabel;

	internal static ScoreManager Instance
	{
		get
		{
			if (instance != null)
				return instance;
			
			instance = FindObjectOfType(typeof(ScoreManager)) as ScoreManager;
			
			if (instance != null)
				return instance;
			
			GameObject singletonObject = new GameObject("ScoreManager");
			instance = singletonObject.AddComponent<ScoreManager>();
			
			return instance;
		}
	}

	internal UILabel ScoreLabel
	{
		get { return scoreLabel; }
		set { scoreLabel = value; }
	}

	internal GameObject TrafficPointPrefab
	{
		get { return trafficPointPrefab; }
		set { trafficPointPrefab = value; }
	}

	internal GameObject ScoreCoinPrefab
	{
		get { return scoreCoinPrefab; }
		set { scoreCoinPrefab = value; }
	}
	
	internal float[] TrafficPointsXPos
	{
		get { return trafficPointsXPos; }
		set { trafficPointsXPos = value; }
	}

	internal int BestScore
	{
		get { return PlayerPrefs.GetInt("BestScore", 0); }
		// Only a new record is stored, and it also opens the Facebook wall-post menu.
		set { if (value > PlayerPrefs.GetInt("BestScore")) {
				PlayerPrefs.SetInt ("BestScore", value);
				FacebookSceneClient.Instance.postWallMenu.SetActive (true);
				}}
	}
	
	internal int Score
	{
		get { return currentScore; }
		set { currentScore = value; }
	}

	internal UILabel BestScoreLabel
	{
		get { return bestScoreLabel; }
		set { bestScoreLabel = value; }
	}

	private void LateUpdate()
	{
		if(Application.loadedLevelName == "MainMenu")
			return;
		
		if(!CameraMovement.Instance.isInitialAnimDone)
			return;
		
		UpdateScoreLabel();
		RefreshScoreLabel();
	}

	private void UpdateScoreLabel()
	{
		CalculateScore();
	}

	private void RefreshScoreLabel()
	{
		ScoreLabel.text = Score.ToString();
	}

	internal void RefreshBestScoreLabel()
	{
		BestScoreLabel.text = BestScore.ToString();
	}

	private void CalculateScore()
	{
		if(GameManager.Instance.IsGameOver || GameManager.Instance.IsGamePaused)
			return;
		
		// One point per 1.5 units of travel: at Z 300 with a 150 bonus the score is 350. It is
		// frozen while the game is over or paused.
		Score = (int)(PlayerControls.Instance.T.position.z / 1.5 + trafficPassingScore);
	}
	
	internal void AddScore(float vehicleXPosition, int laneNumber)
	{
		// Passes under 1 unit apart in X, or after an accident, score nothing.
		if(Mathf.Abs(PlayerControls.Instance.T.position.x - vehicleXPosition) >= 1f)
		{
			if(PlayerControls.Instance.IsAccidentDone)
				return;
			
			float posDifference = Mathf.Abs(PlayerControls.Instance.T.position.x - vehicleXPosition);
			// A gap of 1.9 gives about (2.4 - 1.9) / 0.01 = 50, truncated by the cast. Gaps of 1.4
			// or less hit the cap of 100 and earn a coin, and results under 10 are raised to 10.
			int score = (int)((maxPosDifference - posDifference) / unitDistance);
			
			if(score >= maxTrafficScore)
				score = maxTrafficScore;
			else if(score < 10) // min score
				score = 10;
			
			if(score == maxTrafficScore)
				StartCoroutine(CreateScoreCoin());
			
			trafficPassingScore += score;

			StartCoroutine(CreateTrafficPoint(laneNumber, score));
		}
	}

	internal void SaveBestScore()
	{
		BestScore = Score;
	}

	private IEnumerator CreateTrafficPoint(int laneNumber, int point)
	{
		GameObject trafficPoint = Instantiate(TrafficPointPrefab) as GameObject;
		// Only X comes from the lane, so TrafficPointsXPos needs an entry for each lane number.
		trafficPoint.transform.position = new Vector3(TrafficPointsXPos[laneNumber], trafficPoint.transform.position.y,
		                                              trafficPoint.transform.position.z);
		
		Transform scoreLabel = trafficPoint.transform.FindChild("ScoreLabel");
		scoreLabel.GetComponent<UILabel>().text = "+" + point.ToString();
		
		yield return new WaitForSeconds(0.6f);
		Destroy(trafficPoint);
	}

	private IEnumerator CreateScoreCoin()
	{
		GameObject scoreCoin = Instantiate(ScoreCoinPrefab) as GameObject;
		// Each capped pass adds 10 coins; the sound plays only with effects on.
		PurchaseControls.Instance.IncreaseCollectedCoinsCount(10);
		
		if (!SoundManager.Instance.IsSoundFxOff())
			scoreCoin.audio.Play();
		
		yield return new WaitForSeconds(0.8f);
		Destroy(scoreCoin);
	}
}
