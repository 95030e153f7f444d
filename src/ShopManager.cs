/*
 * Runs the car shop. One car from CarPrefabsArray is shown at a time, its stats are drawn as
 * labels and bar scales, and its ShopAttributes purchase state (Buy, Select or Selected) decides
 * which of three buttons, the price and the lock sprites appear. Awake sets up the starting car
 * from PlayerPrefs unless the level is Endless. OpenNextCar and OpenPrevCar move arrayIndex and
 * redraw; BuyCar spends coins through PurchaseControls to move a car from Buy to Select, and
 * SelectCar makes it the single Selected car and saves its index. The item methods spend fixed
 * coin amounts on power-up counts.
 */
using UnityEngine;

internal sealed class ShopManager : MonoBehaviour 
{
	/// <summary>
	/// Cached by Instance; it is not assigned anywhere else in this class.
	/// </summary>
	private static ShopManager instance;
	private GameObject currentCar;
	private VehicleProperties vehicleProperties;
	private ShopAttributes shopAttributes;
	private int arrayIndex;
	
	[SerializeField]
	private GameObject priceTextGO;
	
	[SerializeField]
	private UILabel priceLabel;
	
	[SerializeField]
	private UILabel lifeCountLabel;
	
	[SerializeField]
	private UILabel carNameLabel;
	
	[SerializeField]
	private Transform accelerationLabelT;
	
	[SerializeField]
	private Transform decelerationLabelT;
	
	[SerializeField]
	private Transform handlingLabelT;
	
	[SerializeField]
	private GameObject selectedCarSign;
	
	[SerializeField]
	private GameObject buyCarButton;
	
	[SerializeField]
	private GameObject selectCarButton;
	
	[SerializeField]
	private GameObject shopPlayButton;
	
	[SerializeField]
	private UISprite lockedSpriteBig;

	[SerializeField]
	private UISprite lockedSpriteSmall;

    [SerializeField]
    private GameObject menuMoreCoinsConfirmMenu;

    [SerializeField]
    private GameObject itemsMenu;
    
    [SerializeField]
    private GameObject[] carPrefabsArray;
	
	/* 
	 * Setter and Getter
	 */
	internal static ShopManager Instance 
	{
		get
		{
			// Lookup order is the cached instance, then one found in the scene, then a new
			// GameObject named ShopUIManager whose serialized references are all unset.
			if (instance != null) 
            { 
                return instance; 
            }
		
			instance = FindObjectOfType(typeof(ShopManager)) as ShopManager; 
			
			if (instance != null)  
			{
				return instance; 
			}
					
			else 
            {
				GameObject go = new GameObject("ShopUIManager"); 
				instance = go.AddComponent<ShopManager>(); 
				return instance;
			} 
		}
	}
		
	internal GameObject PriceTextGO 
	{
        get 
        { 
            return priceTextGO;
        }
        
        set 
        { 
            priceTextGO = value;
        }
    }
	
	internal UILabel PriceLabel 
	{
        get 
        { 
            return priceLabel;
        }
        
        set 
        { 
            priceLabel = value;
        }
    }
	
	internal UILabel LifeCountLabel 
	{
        get 
        { 
            return lifeCountLabel;
        }
        
        set 
        { 
            lifeCountLabel = value;
        }
    }
	
	internal UILabel CarNameLabel 
	{
        get 
        { 
            return carNameLabel;
        }
        
        set 
        { 
            carNameLabel = value;
        }
    }
	
	internal Transform AccelerationLabelT 
	{
        get 
        { 
            return accelerationLabelT;
        }
        
        set 
        { 
            accelerationLabelT = value;
        }
    }
	
	internal Transform DecelerationLabelT 
	{
        get 
        { 
            return decelerationLabelT;
        }
        
        set 
        { 
            decelerationLabelT = value;
        }
    }
	
	internal Transform HandlingLabelT 
	{
        get 
        { 
            return handlingLabelT;
        }
        
        set 
        { 
            handlingLabelT = value;
        }
    }
	
	internal GameObject SelectedCarSign 
	{
        get 
        { 
            return selectedCarSign;
        }
        
        set 
        { 
            selectedCarSign = value;
        }
    }
	
	internal GameObject BuyCarButton 
	{
        get 
        { 
            return buyCarButton;
        }
        
        set 
        { 
            buyCarButton = value;
        }
    }
	
	internal GameObject SelectCarButton 
	{
        get 
        { 
            return selectCarButton;
        }
        
        set 
        { 
            selectCarButton = value;
        }
    }
	
	internal GameObject ShopPlayButton 
	{
        get 
        { 
            return shopPlayButton;
        }
        
        set 
        { 
            shopPlayButton = value;
        }
    }
	
	internal UISprite LockedSpriteBig 
	{
        get 
        { 
            return lockedSpriteBig;
        }
        
        set 
        { 
            lockedSpriteBig = value;
        }
    }
	
	internal UISprite LockedSpriteSmall 
	{
        get 
        { 
            return lockedSpriteSmall;
        }
        
        set 
        { 
            lockedSpriteSmall = value;
        }
    }

    internal GameObject MenuMoreCoinsConfirmMenu
    {
        get
        {
            return menuMoreCoinsConfirmMenu;
        }

        set
        {
            menuMoreCoinsConfirmMenu = value;
        }
    }

    internal GameObject ItemsMenu 
    {
        get 
        { 
            return itemsMenu;
        }
        
        set 
        { 
            itemsMenu = value;
        }
    }
	
    internal GameObject[] CarPrefabsArray 
    {
        get 
        { 
            return carPrefabsArray;
        }
        
        set 
        { 
            carPrefabsArray = value;
        }
    }
	
	/* 
	 * Getter and Setter End
	 */

	private void Awake () 
	{
        // In the Endless level no car is prepared, so currentCar stays null and the car display
        // methods need Initialize to have run first.
        if (Application.loadedLevelName == "Endless")
        {
            return;
        }

        Initialize();
	}
    
    private void Initialize()
    {
        if (GameManager.Instance.IsFirstPlay)
        {
            // On first play car 0 is used and the other cars' active states are left as they are.
            currentCar = CarPrefabsArray[0];
            arrayIndex = 0;
        }
        
        else
        {
            // Otherwise the saved index (0 if none) becomes current and every other car is
            // deactivated; the saved index must lie inside the array or currentCar stays unset.
            for (int i = 0 ; i < CarPrefabsArray.Length ; i++)
            {
                if (i == PlayerPrefs.GetInt("PlayerArrayNum", 0))
                {
                    currentCar = CarPrefabsArray[i];
                    arrayIndex = i;
                }
                
                else
                {
                    CarPrefabsArray[i].SetActive(false);
                }
            }
        }
        
        currentCar.SetActive(true);
        shopAttributes = currentCar.GetComponent<ShopAttributes>();
        // The starting car is marked Selected whatever state it had before.
        shopAttributes.CurrentState = ShopAttributes.PurchaseStates.Selected;
        SetCarAttributes();
    }
    
    internal void OpenNextCar()
    {
        // Callers must keep arrayIndex below CarPrefabsArray.Length after the increment, as the
        // array is indexed directly; the new index and length are passed to
        // MainMenuButtonManager.SetCarSelectionButtonsState.
        arrayIndex++;
        // The old car is hidden before the new one is shown, so one car stays visible.
        currentCar.SetActive(false);
        currentCar = CarPrefabsArray[arrayIndex];
        currentCar.SetActive(true);
        SetCarAttributes();
        // SetCarAttributes already updates the lock sprites for Buy and Select cars; this extra
        // call also covers a Selected car, which SetCarAttributes leaves alone.
        SetLockedSprite();
        MainMenuButtonManager.Instance.SetCarSelectionButtonsState(arrayIndex, CarPrefabsArray.Length);
    }
    
    internal void OpenPrevCar()
    {
        // Requires arrayIndex above 0 before the decrement; otherwise mirrors OpenNextCar.
        arrayIndex--;
        currentCar.SetActive(false);
        currentCar = CarPrefabsArray[arrayIndex];
        currentCar.SetActive(true);
        SetCarAttributes();
        SetLockedSprite();
        MainMenuButtonManager.Instance.SetCarSelectionButtonsState(arrayIndex, CarPrefabsArray.Length);
    }
    
    internal void SetCarAttributes()
    {
        // Refreshes both cached components from currentCar, which SetPriceLabel, BuyCar and
        // SelectCar then read through shopAttributes.
        vehicleProperties = currentCar.GetComponent<VehicleProperties>();
        shopAttributes = currentCar.GetComponent<ShopAttributes>();
        LifeCountLabel.text = vehicleProperties.lifeCount.ToString();
        CarNameLabel.text = shopAttributes.CarName;
        // Stat bars are sized by x scale alone: acceleration × 40, deceleration × 30 and handling
        // × 12, keeping y and forcing z to 1. Acceleration 0.5 gives a width of 20, and handling 2
        // gives 24.
        AccelerationLabelT.localScale = new Vector3(vehicleProperties.acceleration * 40, AccelerationLabelT.localScale.y, 1);
        DecelerationLabelT.localScale = new Vector3(vehicleProperties.deceleration * 30, DecelerationLabelT.localScale.y, 1);
        HandlingLabelT.localScale = new Vector3(vehicleProperties.handling * 12, HandlingLabelT.localScale.y, 1);

        switch (shopAttributes.CurrentState)
        {
            // A car still for sale shows its price, the buy button and the lock sprites.
            case ShopAttributes.PurchaseStates.Buy:    
            SetPriceLabel(false);
            SelectedCarSign.SetActive(false);
            SetPurchaseButtons(BuyCarButton);
            SetLockedSprite();
            break;

            // An owned car hides the price and lock and offers the select button.
            case ShopAttributes.PurchaseStates.Select:
            SetPriceLabel(true);
            SelectedCarSign.SetActive(false);
            SetPurchaseButtons(SelectCarButton);
            SetLockedSprite();
            break;
            
            // The chosen car hides the price, shows the selected sign and the play button, and
            // leaves the lock sprites as they were.
            case ShopAttributes.PurchaseStates.Selected:    
            SetPriceLabel(true);
            SelectedCarSign.SetActive(true);
            SetPurchaseButtons(ShopPlayButton);
            break;
        }
    }
        
    internal void SetPurchaseStates()
    {
        // Demotes every Selected car to Select. SelectCar calls it just before promoting the
        // current car, so exactly one car is Selected afterwards. Each car must carry
        // ShopAttributes.
        foreach (GameObject car in CarPrefabsArray)
        {
            ShopAttributes.PurchaseStates currentPState = car.GetComponent<ShopAttributes>().CurrentState;
            if (currentPState == ShopAttributes.PurchaseStates.Selected)
            {
                car.GetComponent<ShopAttributes>().CurrentState = ShopAttributes.PurchaseStates.Select;
            }
        }
    }
    
    private void SetPriceLabel(bool isBought)
    {
        // isBought true hides the price and clears its text; false shows the current
        // shopAttributes price, so shopAttributes must already point at the shown car.
        if (isBought)
        {
            PriceTextGO.SetActive(false);
            PriceLabel.text = string.Empty;
        }
        
        else
        {
            PriceTextGO.SetActive(true);
            PriceLabel.text = shopAttributes.Price.ToString();
        }
    }
    
    internal void SetLockedSprite()
    {
        // Lock sprites are shown only for a car in the Buy state.
        if (currentCar.GetComponent<ShopAttributes>().CurrentState == ShopAttributes.PurchaseStates.Buy)
        {
            LockedSpriteBig.enabled = true;
            LockedSpriteSmall.enabled = true;
        }
        
        else
        {
            LockedSpriteBig.enabled = false;
            LockedSpriteSmall.enabled = false;
        }

        Debug.Log(currentCar.GetComponent<ShopAttributes>().CurrentState + " " + currentCar.name);
    }
    
    private void SetPurchaseButtons(GameObject activeButton)
    {
        // All three buttons are turned off first and the passed one, itself one of them, is turned
        // on last, so only it stays active.
        BuyCarButton.SetActive(false);
        SelectCarButton.SetActive(false);
        ShopPlayButton.SetActive(false);
        activeButton.SetActive (true);
    }
    
    internal void BuyCar()
    {
        // The price comes from the shown car. On success the car becomes Select, not Selected, so
        // the player must still choose it with SelectCar; on failure
        // MainMenuButtonManager.ButtonMoreCoins is called.
        if (PurchaseControls.Instance.IsCoinsEnough(shopAttributes.Price))
        {
            PurchaseControls.Instance.SpendCoins(shopAttributes.Price);
            shopAttributes.CurrentState = ShopAttributes.PurchaseStates.Select;            
            SetCarAttributes();
        }
        
        else
        {
            MainMenuButtonManager.Instance.ButtonMoreCoins();
        }
    }
    
    internal void SelectCar()
    {
        // Only a bought, unselected car can be selected; the Buy and Selected states are ignored.
        if(shopAttributes.CurrentState == ShopAttributes.PurchaseStates.Select)
        {
            SetPurchaseStates();
            shopAttributes.CurrentState = ShopAttributes.PurchaseStates.Selected;
            // This saved index is what Initialize reads on the next start.
            PlayerPrefs.SetInt("PlayerArrayNum", arrayIndex);
            SetCarAttributes();
        }
    }
    
    internal void BuyItemFogMenu()
    {
        // Fog costs 500 coins; when the player is short, the menu variant swaps the items menu for
        // the more-coins confirm menu.
        if (PurchaseControls.Instance.IsCoinsEnough(500))
        {
            PurchaseControls.Instance.SpendCoins(500);
            PowerUpControls.Instance.IncreaseFogCount();
        }
        
        else
        {
            ItemsMenu.SetActive(false);
            MenuMoreCoinsConfirmMenu.SetActive(true);
        }
    }
    
    internal void BuyItemFogGame()
    {
        // Same 500-coin fog purchase, but when the player is short it defers to
        // GameManager.MoreCoinsRequestForItems.
        if (PurchaseControls.Instance.IsCoinsEnough(500))
        {
            PurchaseControls.Instance.SpendCoins(500);
            PowerUpControls.Instance.IncreaseFogCount();
        }
        
        else
        {
            GameManager.Instance.MoreCoinsRequestForItems();
        }
    }
    
    internal void BuyItemShieldMenu()
    {
        // Shield costs 1000 coins; a shortfall is handled as in BuyItemFogMenu.
        if (PurchaseControls.Instance.IsCoinsEnough(1000))
        {
            PurchaseControls.Instance.SpendCoins(1000);
            PowerUpControls.Instance.IncreaseShieldCount();
        }
        
        else
        {
            ItemsMenu.SetActive(false);
            MenuMoreCoinsConfirmMenu.SetActive(true);
        }
    }
    
    internal void BuyItemShieldGame()
    {
        // 1000-coin shield purchase; a shortfall goes to GameManager.MoreCoinsRequestForItems as
        // in BuyItemFogGame.
        if (PurchaseControls.Instance.IsCoinsEnough(1000))
        {
            PurchaseControls.Instance.SpendCoins(1000);
            PowerUpControls.Instance.IncreaseShieldCount();
        }
        
        else
        {
            GameManager.Instance.MoreCoinsRequestForItems();
        }
    }
}
