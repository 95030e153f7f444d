/*
 * Tracks stock of two power-ups, fog and shield, stored in PlayerPrefs under FogCount and
 * ShieldCount and shown on every linked label. Awake loads both counts, 0 if never saved, and
 * fills the labels. Each increase or decrease saves the new value at once and refreshes only that
 * power-up's labels.
 */
using UnityEngine;

internal sealed class PowerUpControls : MonoBehaviour
{
	private static PowerUpControls instance;

	[SerializeField]
	private UILabel[] fogCountLabels;
	[SerializeField]
	private UILabel[] shieldCountLabels;

	[SerializeField]
	private UIButton fogButton;
	[SerializeField]
	private UIButton shieldButton;

	private int fogCount;
	private int shieldCount;

	internal static PowerUpControls Instance
	{
		get
		{
			if (instance != null)
				return instance;
			
			instance = FindObjectOfType(typeof(PowerUpControls)) as PowerUpControls;
			
			if (instance != null)
				return instance;
			
			GameObject singletonObject = new GameObject("PowerUpControls");
			instance = singletonObject.AddComponent<PowerUpControls>();
			
			return instance;
		}
	}

	internal UILabel[] FogCountLabels
	{
		get { return fogCountLabels; }
		set { fogCountLabels = value; }
	}

	internal UILabel[] ShieldCountLabels
	{
		get { return shieldCountLabels; }
		set { shieldCountLabels = value; }
	}

	internal UIButton FogButton
	{
		get { return fogButton; }
		set { fogButton = value; }
	}

	internal UIButton ShieldButton
	{
		get { return shieldButton; }
		set { shieldButton = value; }
	}

	internal int FogCount
	{
		get { return fogCount; }
		set { fogCount = value; }
	}

	internal int ShieldCount
	{
		get { return shieldCount; }
		set { shieldCount = value; }
	}

	private void Awake()
	{
		Initialize();
	}

	private void Initialize()
	{
		FogCount = PlayerPrefs.GetInt("FogCount", 0);
		ShieldCount = PlayerPrefs.GetInt("ShieldCount", 0);
		
		RefreshLabels();
	}

	private void RefreshLabels()
	{
		RefreshFogCountLabels();
		RefreshShieldCountLabels();
	}

	/// <summary>
	/// Every entry is written, so the array must be assigned and must hold no null labels.
	/// </summary>
	private void RefreshFogCountLabels()
	{
		foreach (UILabel label in FogCountLabels)
		{
			label.text = FogCount.ToString();
		}
	}

	private void RefreshShieldCountLabels()
	{
		foreach (UILabel label in ShieldCountLabels)
		{
			label.text = ShieldCount.ToString();
		}
	}

	internal void IncreaseFogCount()
	{
		FogCount++;
		PlayerPrefs.SetInt("FogCount", FogCount);
		RefreshFogCountLabels();
	}

	internal void IncreaseShieldCount()
	{
		ShieldCount++;
		PlayerPrefs.SetInt("ShieldCount", ShieldCount);
		RefreshShieldCountLabels();
	}

	/// <summary>
	/// The decrease methods do no bounds check; CanUseFog and CanUseShield call them only when the
	/// count is above 0.
	/// </summary>
	internal void DecreaseFogCount()
	{
		FogCount--;
		PlayerPrefs.SetInt("FogCount", FogCount);
		RefreshFogCountLabels();
	}

	internal void DecreaseShieldCount()
	{
		ShieldCount--;
		PlayerPrefs.SetInt("ShieldCount", ShieldCount);
		RefreshShieldCountLabels();
	}

	/// <summary>
	/// Checks and spends in one call: a count of 2 returns true and leaves 1, while a count of 0
	/// returns false and is left as it is.
	/// </summary>
	internal bool CanUseShield()
	{
		if(ShieldCount > 0)
		{
			DecreaseShieldCount();
			return true;
		}
		
		return false;
	}

	internal bool CanUseFog()
	{
		if(FogCount > 0)
		{
			DecreaseFogCount();
			return true;
		}
		
		return false;
	}
}
