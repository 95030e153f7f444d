/*
 * Asks a remote service for an advertisement once per run and, if one comes back, shows it as a
 * popup. Start hides the popup objects and, unless Setting.adShowed is already true, posts game,
 * device and language details 0.2 seconds later. A successful JSON reply fills the texts, disables
 * input on the UI camera and starts a download for the icon or banner image. Update turns presses
 * into taps by raycasting from this object's camera. Accepting opens the link and reports the
 * click; declining or Escape cancels. Cancel records the ad id, restores UI input, plays the exit
 * animation and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class Popup : MonoBehaviour {

	public GameObject bgObj, popupObj;
	public TextMesh Text, TextYes, TextNo;
	public GameObject Icon, Banner;
	
	public UICamera pubUICam;

	private GameObject currentBtn;
	private bool oneTouch;
	private Vector2 mousePos;
	private RaycastHit hit;
	private string adId;
	private string adURL = string.Empty;
	private WWW www;
	
	void Start () {
		
		bgObj.transform.gameObject.SetActiveRecursively(false);
		popupObj.transform.gameObject.SetActiveRecursively(false);

		// adShowed is static, so it survives scene loads; it only becomes true after a reply
		// arrives without error.
		if(Setting.adShowed == false) Invoke("CheckAdvertise",0.2f);
	}
	
	void Update () {
		
		if(Input.GetKeyUp(KeyCode.Escape))
			Cancel();
		
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		
		if(Input.GetMouseButtonDown(0)) {
			mousePos = Input.mousePosition;
			oneTouch = true;
			if(Physics.Raycast(ray, out hit, 100)) {
				currentBtn = hit.transform.gameObject;
			}else {
				currentBtn = null;
			}
		}
		
		if(Input.GetMouseButton(0)) {
			// Moving more than 20 pixels on either axis while held cancels the tap. For example, a
			// press at (100,100) followed by a release at (115,125) differs by 25 on y, so nothing
			// fires.
			if(Mathf.Abs(mousePos.x - Input.mousePosition.x)>20) oneTouch = false;
			if(Mathf.Abs(mousePos.y - Input.mousePosition.y)>20) oneTouch = false;				
		}
		
		if(Input.GetMouseButtonUp(0) && oneTouch == true && currentBtn != null) {
			if(currentBtn.transform.name == "PopupYes" || currentBtn.transform.name == "PopupBanner" || currentBtn.transform.name == "PopupIcon") {
				if(adURL != string.Empty) {
					Application.OpenURL(adURL);
					clickedAdvertise();
					Cancel();
				}
			}
			if(currentBtn.transform.name == "PopupNo") Cancel();
		}
	}
	
	void Cancel() {
		// Until a reply has supplied an ad id, Escape does nothing and the object stays alive.
		if(string.IsNullOrEmpty(adId)) return;

		pubUICam.useMouse = true;
		pubUICam.useTouch = true;
		
		Hashtable adHash = new Hashtable();
		// Dismissed ids are kept as a JSON object mapping each id to "1"; the ContainsKey check is
		// needed because Hashtable.Add throws on a duplicate key.
		if(PlayerPrefs.GetString("Advertise", string.Empty).Equals(string.Empty) == false) {
			adHash = (Hashtable)OldPrime31.Json.jsonDecode(PlayerPrefs.GetString("Advertise", string.Empty));			
		}
		if(adHash.ContainsKey(adId.ToString()) == false)
			adHash.Add(adId.ToString(), "1");
		
		PlayerPrefs.SetString("Advertise", Prime31.Json.jsonEncode(adHash));
		
		animation.Play("popup_going");
		Invoke("KillMe",0.5f);
	}
	
	void KillMe() {
		Destroy(gameObject);
	}
	
	public void clickedAdvertise() {
		WWWForm postForm = new WWWForm();
		postForm.AddField("game_code", Setting.gameCode);
		postForm.AddField("version", Setting.gameVersionCode);
		postForm.AddField("platform", Application.platform.ToString());		
		postForm.AddField("lang", PlayerPrefs.GetString("Language"));		
		postForm.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
		postForm.AddField("ad_id", adId.ToString());
		
		www = new WWW(Setting.advertiseURL, postForm);
	}
	
	void CheckAdvertise() {
		// Stores a default language first, so the "lang" field and later requests always carry a
		// value.
		if(PlayerPrefs.GetString("Language", string.Empty) == string.Empty) PlayerPrefs.SetString("Language", "Turkish");
		WWWForm postForm = new WWWForm();
		postForm.AddField("game_code", Setting.gameCode);
		postForm.AddField("version", Setting.gameVersionCode);
		postForm.AddField("platform", Application.platform.ToString());		
		postForm.AddField("lang", PlayerPrefs.GetString("Language"));		
		postForm.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
		// Sends the stored JSON of dismissed ids as-is, or an empty string if none exists.
		postForm.AddField("old", PlayerPrefs.GetString("Advertise", string.Empty));
		www = new WWW(Setting.advertiseURL, postForm);
		
		StartCoroutine(WaitAdvertise(www));
	}
	
	IEnumerator WaitAdvertise(WWW www) {
		yield return www;
		// On a network error nothing is shown and adShowed stays false, so the next Popup to start
		// retries.
		if(www.error == null) {
			Setting.adShowed = true;
			if(www.text != string.Empty) {
				Hashtable AdInfo = OldPrime31.Json.jsonDecode(www.text) as Hashtable;
				if(AdInfo != null) {
					adId = (string)AdInfo["id"];
					pubUICam.useMouse = false;
					pubUICam.useTouch = false;
					bgObj.transform.gameObject.SetActiveRecursively(true);
					popupObj.transform.gameObject.SetActiveRecursively(true);
					transform.GetComponent<Camera>().enabled = true;
					// Both images stay hidden until WaitIcon has a texture to put on one of them.
					Icon.GetComponent<MeshRenderer>().enabled = false;
					Banner.GetComponent<MeshRenderer>().enabled = false;
					
					Text.text = (string)AdInfo["text"];
					TextYes.text = (string)AdInfo["yes"];
					TextNo.text = (string)AdInfo["no"];
					adURL = (string)AdInfo["link"];
					// The icon takes priority; the banner is only fetched when the icon name is
					// empty.
					if((string)AdInfo["icon"] != string.Empty) {
						www = new WWW(Setting.advertiseIMG + (string)AdInfo["icon"]);
						StartCoroutine(WaitIcon(www, Icon));
					}
					else if((string)AdInfo["banner"] != string.Empty) {				
						www = new WWW(Setting.advertiseIMG + (string)AdInfo["banner"]);
						StartCoroutine(WaitIcon(www, Banner));
					}
					animation.Play("popup_coming");
				}
			}
		}
	}
	
	IEnumerator WaitIcon(WWW wwwIcon, GameObject obj) {
		yield return wwwIcon;
		// If the image download fails, the icon or banner simply stays hidden.
		if(wwwIcon.error == null && obj != null) {									
			obj.renderer.material.mainTexture = wwwIcon.texture;
			obj.GetComponent<MeshRenderer>().enabled = true;
		}
	}
}
