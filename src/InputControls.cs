using UnityEngine;

/// <summary>
/// The device's input as the game reads it: the back key, and the finger on the screen for nitro.
/// </summary>
internal sealed class InputControls : MonoBehaviour
{
	private static InputControls instance;

	internal static InputControls Instance
	{
		get
		{
			if (instance != null)
				return instance;
			
			instance = FindObjectOfType(typeof(InputControls)) as InputControls;
			
			if (instance != null)
				return instance;
			
			GameObject singletonObject = new GameObject("InputControls");
			instance = singletonObject.AddComponent<InputControls>();
			
			return instance;
		}
	}

	/// <summary>
	/// The Android back key maps to Escape; true only on the frame it is pressed.
	/// </summary>
	internal bool ButtonEscape()
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}

	internal bool MouseButtonPressing()
	{
		return Input.GetMouseButton(0);
	}

	internal bool MouseButtonUp()
	{
		return Input.GetMouseButtonUp(0);
	}
}
