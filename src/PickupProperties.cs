using UnityEngine;

/// <summary>
/// Script for the collectible items in the game
/// </summary>
sealed class PickupProperties : MonoBehaviour
{
	internal GameObject GO { get { return gameObject; } }
	internal Transform T { get { return transform; } }
	internal AudioSource Audio { get { return audio; } }
	internal GameObject Graphics { get { return T.FindChild( "Graphics" ).gameObject; } }

	// Parameters to control to scripts' function
	[SerializeField]
	private Types type;
	internal Types Type { get { return type; } set { type = value; } }
	internal enum Types { Magnet, None };

	private void OnTriggerEnter( Collider col )
	{
		if( col.tag == "Player" && Graphics.activeSelf )
			StartCoroutine( DoTriggerOperations() );
	}

	private System.Collections.IEnumerator DoTriggerOperations()
	{
		if( Type == Types.Magnet )
			PickupControls.Instance.DoMagnetOperations();
		Audio.Play();
		// Hide just the child so this object's AudioSource keeps playing.
		Graphics.SetActive( false );
		// Deactivate only after the clip ends; disabling the object earlier would stop the sound.
		yield return new WaitForSeconds( Audio.clip.length );
		GO.SetActive( false );
		// The child shows again when PickupGenerator reuses the object.
		Graphics.SetActive( true );
	}
}
