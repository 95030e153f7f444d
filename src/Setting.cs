/*
 * Holds static values shared for the life of the process. Popup reads the game details and
 * endpoints and sets adShowed after an ad request succeeds.
 */
using UnityEngine;

public static class Setting {

	public static bool adShowed = false;
	public static string gameName = "Speed Racing 3D";
	public static string gameCode = "racing";
	
	public static string gameBundle = "net.solnozo.speedracing3d";
	public static int gameVersionCode = 1;
	
	public static string advertiseURL = "http://gamecenter.example/advertise/advertise.php";
	/// <summary>
	/// Image file names from the advertisement reply are appended to this prefix.
	/// </summary>
	public static string advertiseIMG = "http://gamecenter.example/advertise/img/";
	public static string topListURL = "http://gamecenter.example/toplist";
}
