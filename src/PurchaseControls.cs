using UnityEngine;

/// <summary>
/// The coin wallet: the saved total, the coins picked up in this race and the price of a repair.
/// </summary>
internal sealed class PurchaseControls : MonoBehaviour
{
	private static PurchaseControls instance;

	[SerializeField]
	private UILabel[] totalCoinsLabels;
	[SerializeField]
	private UILabel repairCarLabel;
	[SerializeField]
	private int repairCarPrice;

	private int collectedCoins;
	private int savedCollectedCoins;

	internal static PurchaseControls Instance
	{
		get
		{
			if (instance != null)
				return instance;
			
			instance = FindObjectOfType(typeof(PurchaseControls)) as PurchaseControls;
			
			if (instance != null)
				return instance;
			
			GameObject singletonObject = new GameObject("PurchaseControls");
			instance = singletonObject.AddComponent<PurchaseControls>();
			
			return instance;
		}
	}

	internal UILabel[] TotalCoinsLabels
	{
		get { return totalCoinsLabels; }
		set { totalCoinsLabels = value; }
	}

	internal UILabel RepairCarLabel
	{
		get { return repairCarLabel; }
		set { repairCarLabel = value; }
	}

	internal int RepairCarPrice
	{
		get { return repairCarPrice; }
		set { repairCarPrice = value; }
	}

	internal int TotalCoins
	{
		get { return PlayerPrefs.GetInt("TotalCoins", 0); }
		set
		{
			PlayerPrefs.SetInt("TotalCoins", value);
			RefreshTotalCoinsLabel();
		}
	}

	internal int CollectedCoins
	{
		get { return collectedCoins; }
	}

	private void Start()
	{
		RefreshTotalCoinsLabel();
	}

	internal void AddCoins(int count)
	{
		TotalCoins += count;
	}

	internal void SpendCoins(int count)
	{
		TotalCoins -= count;
	}

	internal bool IsCoinsEnough(int count)
	{
		return TotalCoins >= count;
	}

	internal void IncreaseCollectedCoinsCount(int count)
	{
		collectedCoins += count;
	}

	/// <summary>
	/// Adds only the coins not saved before, so a repaired race that ends again does not count the
	/// same coins twice.
	/// </summary>
	internal void SaveTotalCoins()
	{
		AddCoins(collectedCoins - savedCollectedCoins);
		savedCollectedCoins = collectedCoins;
	}

	internal void RefreshTotalCoinsLabel()
	{
		foreach (UILabel label in TotalCoinsLabels)
		{
			label.text = TotalCoins.ToString();
		}
	}

	internal void RefreshRepairCarLabel()
	{
		RepairCarLabel.text = RepairCarPrice.ToString();
	}

	internal void BuyRepair()
	{
		if (IsCoinsEnough(RepairCarPrice))
		{
			SpendCoins(RepairCarPrice);
			RespawnController.Instance.RepairCar();
		}
		else
		{
			GameManager.Instance.MoreCoinsRequestForRepairCar();
		}
	}
}
