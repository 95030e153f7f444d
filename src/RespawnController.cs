/*
 * Handles the player vehicle's respawn from a child object whose parent holds VehicleProperties.
 * StartRespawnProtection halts the player, stamps the respawn time and turns on protection, then
 * ends the game if no lives remain or otherwise resets this transform and starts the player's
 * Respawn coroutine. RepairCar adds a life, hides the game-over and repair menus, brings the HUD
 * back and starts the same respawn.
 */
using UnityEngine;

internal sealed class RespawnController : MonoBehaviour
{
	private static RespawnController instance;
	
	private bool isAnimationDone;

	internal static RespawnController Instance
	{
		get
		{
			if (instance != null)
				return instance;
			
			instance = FindObjectOfType(typeof(RespawnController)) as RespawnController;
			
			if (instance != null)
				return instance;
			
			GameObject singletonObject = new GameObject("RespawnController");
			instance = singletonObject.AddComponent<RespawnController>();
			
			return instance;
		}
	}
	
	internal bool IsAnimationDone
	{
		get { return isAnimationDone; }
		set { isAnimationDone = value; }
	}

	private void StartRespawnProtection()
	{
		PlayerControls.Instance.CurrentSpeed = 0;
		PlayerControls.Instance.PassedTimeForRespawn = Time.time;
		PlayerControls.Instance.IsRespawnProtection = true;
		
		PlayerControls.Instance.IsRespawn = false;
		IsAnimationDone = true;
		
		if(ParentT.GetComponent<VehicleProperties>().lifeCount <= 0)
			GameManager.Instance.GameOver();
		else
			SetRespawnStatus();
	}

	internal void SetRespawnStatus()
	{
		PlayerControls.Instance.IsRespawn = true;
		
		// Before PlayerControls.Respawn runs, the model is shrunk to 0.001 scale, its animation
		// stopped, and its local rotation and position reset to the parent's origin.
		T.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		
		animation.Stop();
		T.localEulerAngles = Vector3.zero;
		T.localPosition = Vector3.zero;
		
		StartCoroutine(PlayerControls.Instance.Respawn());
	}

	internal void RepairCar()
	{
		GameManager.Instance.BlackMenuOverlay.SetActive(false);
		ParentT.GetComponent<VehicleProperties>().lifeCount++;
		
		InGameUIManager.Instance.LifeCountLabel.text = "x " + ParentT.GetComponent<VehicleProperties>().lifeCount;
		
		GameManager.Instance.GameOverMenu.SetActive(false);
		GameManager.Instance.PlayHudAnimation("animHudBringIn");
		SetRespawnStatus();
		GameManager.Instance.IsGameOver = false;
		PlayerControls.Instance.audio.mute = false;
		
		if(PlayerControls.Instance.TrafficVehicleProperties != null)
			PlayerControls.Instance.TrafficVehicleProperties.GetComponent<TrafficControls>().DestroyVehicle();
		
		GameManager.Instance.RepairCarConfirmMenu.SetActive(false);
	}

	internal Transform T
	{
		get { return transform; }
	}

	private Transform ParentT
	{
		get { return T.parent; }
	}
}
