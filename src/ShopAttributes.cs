/*
 * Holds one car's shop entry: price, name and a purchase state of Buy, Select or Selected.
 * CurrentState reads and writes PlayerPrefs under the car name followed by PurchaseState, not the
 * serialized currentState field; a car never saved reads 0, which is Buy.
 */
using UnityEngine;

internal sealed class ShopAttributes : MonoBehaviour
{
	private static ShopAttributes instance;

	internal enum PurchaseStates
	{
		Buy,
		Select,
		Selected
	}

	[SerializeField]
	private PurchaseStates currentState;
	[SerializeField]
	private int price;
	[SerializeField]
	private string carName;

	internal static ShopAttributes Instance
	{
		get
		{
			if (instance != null)
				return instance;
			
			instance = FindObjectOfType(typeof(ShopAttributes)) as ShopAttributes;
			
			if (instance != null)
				return instance;
			
			GameObject singletonObject = new GameObject("ShopAttributes");
			instance = singletonObject.AddComponent<ShopAttributes>();
			
			return instance;
		}
	}

	internal PurchaseStates CurrentState
	{
		get { return (PurchaseStates)PlayerPrefs.GetInt(CarName + "PurchaseState"); }
		set { PlayerPrefs.SetInt(CarName + "PurchaseState", (int)value); }
	}

	internal int Price
	{
		get { return price; }
		set { price = value; }
	}

	internal string CarName
	{
		get { return carName; }
		set { carName = value; }
	}
}
