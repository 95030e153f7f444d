/*
 * Gives global access to one AudioSource for the player's engine sound and can raise its pitch.
 */
using UnityEngine;

internal sealed class MotorSoundController : MonoBehaviour 
{
	private static MotorSoundController instance;
    
    [SerializeField]
	private AudioSource playerAudio;
	
	/* 
	 * Setter and Getters
	 */
	internal static MotorSoundController Instance 
	{
		get
		{
			// Returns the cached instance, else one found in the scene, else a new GameObject with
			// this component whose PlayerAudio stays unset until assigned.
			if (instance != null) 
            { 
                return instance; 
            }
		
			instance = FindObjectOfType(typeof(MotorSoundController)) as MotorSoundController; 
			
			if (instance != null)  
			{
				return instance; 
			}
					
			else 
            {
				GameObject go = new GameObject("MotorSoundController"); 
				instance = go.AddComponent<MotorSoundController>(); 
				return instance;
			} 
		}
	}
    
    internal AudioSource PlayerAudio 
	{
        get 
        { 
            return playerAudio;
        }
        
        set 
        { 
            playerAudio = value;
        }
    }
	
	/* 
	 * Setter and Getters End
	 */
    
    private void IncreasePitch(float increaseValue)
    {
        // The value is added to the current pitch, so repeated calls accumulate.
        playerAudio.pitch += increaseValue;
    }
}
