using UnityEngine;

/// <summary>
/// This is not an example of the best practices in coding, but merely a demonstration of what's possible.
/// Among other things, you will probably want ot modify the way activation works to use "OnKey" instead.
/// </summary>

[AddComponentMenu("Game/UI/Button Key Binding")]
public class UIButtonKeyBinding : MonoBehaviour
{
	public KeyCode keyCode;

	void Update ()
	{
		// Keys are ignored while an input field has focus, so typing does not press buttons.
		if (!UICamera.inputHasFocus && keyCode != KeyCode.None)
		{
			if (Input.GetKeyDown(keyCode)) SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			// Release sends OnPress false, then OnClick, like a tap; receivers are optional.
			if (Input.GetKeyUp(keyCode)) { SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver); SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); }
		}
	}
}
