using UnityEngine;
using System.Collections;

/// <summary>
/// The high-score list of the game's top-list server: posts a race's score and shows the list a
/// page at a time.
/// </summary>
internal sealed class TopListScript : MonoBehaviour
{
	internal static TopListScript instance;

	internal int maxPages;

	[SerializeField]
	private UILabel[] nameLabels;
	[SerializeField]
	private UILabel[] scoreLabels;

	private int currentPage;

	/// <summary>
	/// Set in Awake, since MainMenuButtonManager reads maxPages in its own Awake.
	/// </summary>
	private void Awake()
	{
		instance = this;
	}

	internal void SendScore(int score, string name)
	{
		WWWForm postForm = new WWWForm();
		postForm.AddField("game_code", Setting.gameCode);
		postForm.AddField("name", name);
		postForm.AddField("score", score);
		StartCoroutine(WaitSendScore(new WWW(Setting.topListURL, postForm)));
	}

	private IEnumerator WaitSendScore(WWW www)
	{
		yield return www;
		if (www.error != null)
			Debug.Log("Score not sent: " + www.error);
	}

	/// <summary>
	/// Asks for as many rows as the list has labels, starting at the given row.
	/// </summary>
	internal void GetScore(int start)
	{
		currentPage = start / nameLabels.Length;
		WWWForm postForm = new WWWForm();
		postForm.AddField("game_code", Setting.gameCode);
		postForm.AddField("start", start);
		postForm.AddField("count", nameLabels.Length);
		StartCoroutine(WaitScores(new WWW(Setting.topListURL, postForm)));
	}

	private IEnumerator WaitScores(WWW www)
	{
		yield return www;
		if (www.error != null)
		{
			Debug.Log("Scores not received: " + www.error);
			yield break;
		}
		Hashtable answer = OldPrime31.Json.jsonDecode(www.text) as Hashtable;
		if (answer == null)
			yield break;
		
		ArrayList rows = (ArrayList)answer["rows"];
		for (int i = 0; i < nameLabels.Length; i++)
		{
			Hashtable row = i < rows.Count ? (Hashtable)rows[i] : null;
			nameLabels[i].text = row != null ? (string)row["name"] : string.Empty;
			scoreLabels[i].text = row != null ? System.Convert.ToInt32(row["score"]).ToString() : string.Empty;
		}
		
		// maxPages is the index of the last page.
		int total = System.Convert.ToInt32(answer["total"]);
		maxPages = total > 0 ? (total - 1) / nameLabels.Length : 0;
		MainMenuButtonManager.Instance.SetHighscoreButtonsState(currentPage, maxPages);
	}

	/// <summary>
	/// A step past the last page disables the Next button and asks for nothing.
	/// </summary>
	internal void ShowNextPage()
	{
		MainMenuButtonManager.Instance.SetHighscoreButtonsState(currentPage + 1, maxPages);
		if (currentPage + 1 > maxPages)
			return;
		GetScore((currentPage + 1) * nameLabels.Length);
	}

	/// <summary>
	/// A step before the first page disables the Prev button and asks for nothing.
	/// </summary>
	internal void ShowPreviousPage()
	{
		MainMenuButtonManager.Instance.SetHighscoreButtonsState(currentPage - 1, maxPages);
		if (currentPage - 1 < 0)
			return;
		GetScore((currentPage - 1) * nameLabels.Length);
	}

	internal void ResetPage()
	{
		currentPage = 0;
		MainMenuButtonManager.Instance.SetHighscoreButtonsState(currentPage, maxPages);
	}
}
