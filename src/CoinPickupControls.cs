using UnityEngine;

/// <summary>
/// Controls the behavior of the collectibles. 
/// </summary>
sealed class CoinPickupControls : MonoBehaviour
{
	private static CoinPickupControls instance;

	#region Exposed Properties
	/// <summary>
	/// Never returns null: uses the cached instance, else one found in the scene, else a newly
	/// created one.
	/// </summary>
	internal static CoinPickupControls Instance {
		get {
			if( instance != null ) return instance;
			
			instance = FindObjectOfType( typeof( CoinPickupControls ) ) as CoinPickupControls;
			if( instance != null ) return instance;
			
			// If we still can't find it, create a new one
			GameObject go = new GameObject( "CoinPickupControls" );
			instance = go.AddComponent<CoinPickupControls>();
			return instance;
		}
	}
	#endregion
}
