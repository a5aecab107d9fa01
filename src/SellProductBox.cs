/*
 * Manages one popup, found through the GameObject named "SellProduct", that sells a product stored
 * in a farm building for coins. ShowPopup stores the product and building, shows the content and
 * sets the slider from 0 to the building's stock with all of it preselected. While the popup is
 * enabled, vehicle capacity events set the range again. Selling adds coins locally, takes the same
 * count from the building's stock and raises AmountChanged.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;

public class SellProductBox : MonoBehaviour
{

    public FarmProduct product;

    public GameObject sellButton;
    public Text price;
    public Slider slider;
    public Text tooltip;
    public GameObject overlay;
    public GameObject content;
    public Image icon;
    public Text productName;

    private static SellProductBox _instance = null;
    private FarmBuilding _currentBuilding;

    public static SellProductBox GetInstance()
    {
        if (_instance == null)
        {
            // Looked up on the first call and cached in the static field after that.
            _instance = GameObject.Find("SellProduct").GetComponent<SellProductBox>();
        }
        return _instance;
    }

    private void Awake()
    {
        sellButton.GetComponent<Button>().onClick.RemoveAllListeners();
        sellButton.GetComponent<Button>().onClick.AddListener(() => { SellProduct(); });

        slider.onValueChanged.AddListener(delegate (float v) { UpdateSlider(v); });
    }

    public void ShowPopup(FarmProduct product, FarmBuilding building)
    {
        this.product = product;
        icon.sprite = SpritesAtlas.GetInstance().GetSprite(product.iconAtlasName, product.iconName);
        productName.GetComponent<TextLocalization>().refreshString = delegate
        {
            return Language.GetMD5(product.productName.ToUpper());
        };
        _currentBuilding = building;

        content.SetActive(true);
        UpdateSliderRange(null);
    }

    private void OnEnable()
    {
        EventsManager.OnVehicleCapacityChange += UpdateSliderRange;
    }

    private void OnDisable()
    {
        EventsManager.OnVehicleCapacityChange -= UpdateSliderRange;
    }

    void UpdateSliderRange(FarmEquipment equipment)
    {
        // Does nothing until ShowPopup has set a building.
        if (_currentBuilding)
        {
            if (_currentBuilding.GetProduct(product).amount > 0)
            {
                slider.minValue = 0;
                slider.maxValue = _currentBuilding.GetProduct(product).amount;
                // Each resize selects the whole stock again.
                slider.value = slider.maxValue;
                overlay.SetActive(false);
            }
            else
            {
                slider.minValue = 0;
                slider.maxValue = 0;
                // With no stock the slider shrinks to 0 and the overlay covers the box.
                overlay.SetActive(true);
            }
            UpdateSlider(slider.value);
        }
    }

    void UpdateSlider(float value)
    {
        tooltip.text = value.ToString();
        // The price follows the slider directly: 12 units at 5 coins shows 60.
        price.text = (product.sellCoinPrice * value).ToString();
    }

    void SellProduct()
    {
        MGPaymentSystem.getInstance().addCoins(((int)slider.value) * product.sellCoinPrice);
        // The slider value is truncated to int for both the coins and the stock, so the two use
        // the same count.
        _currentBuilding.GetProduct(product).amount -= ((int)slider.value);

        // Sets the slider range again from the reduced stock.
        UpdateSliderRange(null);

        EventsManager.GetInstance().AmountChanged();
    }

    private void purchaseSuccessful()
    {
    }

    private void purchaseFailed()
    {
    }

    public void ClosePopup()
    {
        content.SetActive(false);
        // Hides the content, then tells listeners to hide the building button for this building
        // and the local network player.
        EventsManager.GetInstance().ShowBuildingButton(_currentBuilding, false, Player.GetInstance().networkPlayer);
    }

}
