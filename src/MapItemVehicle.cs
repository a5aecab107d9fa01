/*
 * Shows a vehicle or an attached tool on the map. Build fills the name, a fuel row for objects
 * with a Vehicle component, and cargo totals per product summed over the object and its connected
 * children. It also wires the reset and enter buttons. EventsManager enter and exit events, held
 * from Awake to OnDestroy, keep those buttons in step as any player gets in or out. ResetVehicle
 * sends the object to the garage, and the parameterless EnterVehicle puts the local player in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MapItemVehicle : MapItem
{
    public RectTransform productRow;
    public GridLayoutGroup leftColumn;
    public GridLayoutGroup rightColumn;

    public FarmProduct fuel;
    
    public Sprite capacityImageCartons;

    public Sprite vehicleImage;
    public Sprite toolImage;

    public Button resetButton;
    public Button enterButton;
    
    protected override void Awake()
    {
        base.Awake();
        EventsManager.OnEnterVehicleAction += EnterVehicle;
        EventsManager.OnExitVehicleAction += ExitVehicle;
        // Other players' enter and exit events use the same handlers as the local ones.
        EventsManager.OnOtherPlayerEnteredVehicle += EnterVehicle;
        EventsManager.OnOtherPlayerExitVehicle += ExitVehicle;
    }

    private void OnDestroy()
    {
        EventsManager.OnEnterVehicleAction -= EnterVehicle;
        EventsManager.OnExitVehicleAction -= ExitVehicle;
        EventsManager.OnOtherPlayerEnteredVehicle -= EnterVehicle;
        EventsManager.OnOtherPlayerExitVehicle -= ExitVehicle;

    }

    private void OnEnable()
    {
        if (iconPoint != null && iconPoint.vehicle != null)
        {
            FarmEquipment vehicle = iconPoint.vehicle;
            // An attached item always hides reset. A free item without CarUserControl shows it,
            // and a free one with a current CarUserControl hides it. A free item with a
            // CarUserControl that isn't current leaves the button as it was.
            if (vehicle.connectedParent == null)
            {
                if (vehicle.GetComponent<CarUserControl>() != null)
                {
                    if (vehicle.GetComponent<CarUserControl>().isCurrent)
                    {
                        resetButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    resetButton.gameObject.SetActive(true);
                }
            }
            else
            {
                resetButton.gameObject.SetActive(false);
            }
        }
    }

    private void EnterVehicle(Vehicle vehicle)
    {
        // If the vehicle entered is this entry's, both buttons hide. Otherwise a free item shows
        // reset, and a CarUserControl decides enter: a current one hides both buttons, otherwise
        // enter shows. Without a CarUserControl, enter is left as it was. An entry without a
        // vehicle hides both.
        if (iconPoint != null)
        {
            if (vehicle == iconPoint.vehicle)
            {
                enterButton.gameObject.SetActive(false);
                resetButton.gameObject.SetActive(false);
            }
            else if (iconPoint.vehicle != null)
            {
                if (iconPoint.vehicle.connectedParent == null)
                {
                    resetButton.gameObject.SetActive(true);
                }
                if (iconPoint.vehicle.GetComponent<CarUserControl>() != null)
                {
                    if (iconPoint.vehicle.GetComponent<CarUserControl>().isCurrent)
                    {
                        enterButton.gameObject.SetActive(false);
                        resetButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        enterButton.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                enterButton.gameObject.SetActive(false);
                resetButton.gameObject.SetActive(false);
            }
        }
    }
    
    private void ExitVehicle(Vehicle vehicle)
    {
        if (iconPoint != null)
        {
            // Leaving this entry's vehicle shows both buttons again, even when the item is
            // attached.
            if (vehicle == iconPoint.vehicle)
            {
                enterButton.gameObject.SetActive(true);
                resetButton.gameObject.SetActive(true);
            }
        }
    }

    public override void Build()
    {
        base.Build();
        
        if (iconPoint.vehicle != null)
        {
            // Each Build call adds another pair of click listeners.
            resetButton.onClick.AddListener(()=>ResetVehicle());
            enterButton.onClick.AddListener(()=>EnterVehicle());
            FarmEquipment vehicle = iconPoint.vehicle;
            headerText.text = vehicle.vehicleObject.vehicleName.ToUpper();
            descriptionText.text = vehicle.vehicleObject.vehicleDescription;
            
            // Create left column
            if (vehicle.GetComponent<Vehicle>() != null)
            {
                // The fuel row shows GetFuelPercent with a percent sign; a value of 75 reads
                // "75%".
                RectTransform fuelRow = Instantiate(productRow);
            
                fuelRow.SetParent(leftColumn.GetComponent<RectTransform>());
                fuelRow.localScale = Vector3.one;
                fuelRow.localPosition = Vector3.zero;

                InventoryItem inventoryItemFuel = fuelRow.GetComponent<InventoryItem>();
                inventoryItemFuel.farmProduct = fuel;
                inventoryItemFuel.farmProductFill = vehicle.GetComponent<Vehicle>().GetFuelPercent() + "%";
                inventoryItemFuel.RefreshBox();
            
                iconBackground.sprite = vehicleImage;
                // The channels are divided by 255 because Color takes components from 0 to 1.
                icon.color = new Color(216f / 255f, 201f / 255f, 79f / 255f);

                // Null never matches this entry's vehicle, so this runs the general branch and
                // sets the initial state of the enter and reset buttons.
                EnterVehicle(null);
            }
            else
            {
                // For an object without a Vehicle component, the fuel column is hidden, the cargo
                // cells widen to 300 by 40 and there is no enter button.
                leftColumn.gameObject.SetActive(false);
                rightColumn.cellSize = new Vector2(300, 40);
                enterButton.gameObject.SetActive(false);


                iconBackground.sprite = toolImage;
                icon.color = new Color(30f / 255f, 180f / 255f, 145f / 255f);
                
                if (vehicle.connectedParent == null)
                {
                    resetButton.gameObject.SetActive(true);
                }
                else
                {
                    resetButton.gameObject.SetActive(false);
                }
            }
        
            // Create right column
            Dictionary<FarmProduct, float> cargoDictionary = new Dictionary<FarmProduct, float>();
            float percent = 0f;
            FarmProduct cargoContent = null;

            // Amounts are summed per product across the object and one level of connected
            // children. Wheat 100 and wheat 50 on the vehicle plus corn 30 on a tool give {wheat:
            // 150, corn: 30}.
            for (int i = 0; i < vehicle.cargo.Count; i++)
            {
                if (!cargoDictionary.ContainsKey(vehicle.cargo[i].farmProduct))
                {
                    cargoContent = vehicle.cargo[i].farmProduct;
                    percent = vehicle.cargo[i].amount;
                    cargoDictionary.Add(cargoContent, percent);
                }
                else
                {
                    cargoDictionary[vehicle.cargo[i].farmProduct] += vehicle.cargo[i].amount;
                    percent += vehicle.cargo[i].amount;
                }
            }

            for (int i = 0; i < vehicle.connectedChildren.Count; i++)
            {
                FarmEquipment tool = vehicle.connectedChildren[i];
                for (int t = 0; t < tool.cargo.Count; t++)
                {
                    if (!cargoDictionary.ContainsKey(tool.cargo[t].farmProduct))
                    {
                        cargoContent = tool.cargo[t].farmProduct;
                        percent = tool.cargo[t].amount;
                        cargoDictionary.Add(tool.cargo[t].farmProduct, tool.cargo[t].amount);
                    }
                    else
                    {
                        cargoDictionary[tool.cargo[t].farmProduct] +=  tool.cargo[t].amount;
                        percent +=  tool.cargo[t].amount;
                    }
                }
            }

            // The capacity row appears only when more than one product is carried. It sets its
            // label and icon directly instead of calling RefreshBox.
            if (cargoDictionary.Count > 1)
            {
                RectTransform capacityRow = Instantiate(productRow);
            
                capacityRow.SetParent(rightColumn.GetComponent<RectTransform>());
                capacityRow.localScale = Vector3.one;
                capacityRow.localPosition = Vector3.zero;

                InventoryItem inventoryItemCapacity = capacityRow.GetComponent<InventoryItem>();
                inventoryItemCapacity.label.text = vehicle.GetCapacityPercent() + "%";
                inventoryItemCapacity.icon.sprite = capacityImageCartons;
            }

            foreach (KeyValuePair<FarmProduct, float> item in cargoDictionary)
            {
                RectTransform cargoRow = Instantiate(productRow);
            
                cargoRow.SetParent(rightColumn.GetComponent<RectTransform>());
                cargoRow.localScale = Vector3.one;
                cargoRow.localPosition = Vector3.zero;

                InventoryItem inventoryItemContent = cargoRow.GetComponent<InventoryItem>();
                inventoryItemContent.farmProduct = item.Key;
                // The fill text joins the summed amount and the product's unit, for example 150
                // followed by the unit.
                inventoryItemContent.farmProductFill = item.Value + item.Key.unit;
                inventoryItemContent.RefreshBox();
            }

            // With no cargo, the right column is hidden and the left cells widen to fill the row.
            if (cargoDictionary.Count == 0)
            {
                rightColumn.gameObject.SetActive(false);
                leftColumn.cellSize = new Vector2(300, 40);
            }
        }
    }

    private void ResetVehicle()
    {
        FarmEquipment vehicle = iconPoint.vehicle;
        GarageReset resetElement = FindObjectOfType(typeof(GarageReset)) as GarageReset;
        
        if (VehiclesManager.GetInstance().HasGarageSpace())
        {
            if (vehicle.connectedParent == null)
            {
                if (vehicle.GetComponent<Vehicle>() != null)
                {
                    if (vehicle.GetComponent<Vehicle>().isAIController)
                    {
                        vehicle.GetComponent<Vehicle>().CallCmdStopAI();
                    }
                    vehicle.GetComponent<Vehicle>().DeactivateTools();
                }

                if (vehicle.GetComponent<FieldTool>() != null &&
                    vehicle.GetComponent<FieldTool>().connectedParent != null)
                {
                    if (vehicle.GetComponent<FieldTool>().connectedParent.GetComponent<Vehicle>().isAIController)
                    {
                        vehicle.GetComponent<FieldTool>().connectedParent.GetComponent<Vehicle>().CallCmdStopAI();
                    }
                    vehicle.GetComponent<FieldTool>().connectedParent.GetComponent<Vehicle>().DeactivateTools();
                }
                
                VehiclesManager.GetInstance().ResetVehicleInGarage(vehicle.gameObject);

                resetElement.confirmPopup.Show(vehicle.vehicleObject);
            }
        }
        else
        {
            resetElement.fullPopup.Show();
        }
    }

    /// <summary>
    /// Leaves any current vehicle first, then sets activeVehicle before the network player's
    /// EnterVehicle is called.
    /// </summary>
    private void EnterVehicle()
    {
        Vehicle vehicle = iconPoint.vehicle.GetComponent<Vehicle>();
        Player player = MgNetworkPlayer.GetInstance().GetComponent<Player>();

        if (player.currentVehicle != null)
        {
            player.ExitVehicle();
        }

        player.activeVehicle = vehicle;
        
        EventsManager.GetInstance().HideVehicleButton(EventsManager.VehicleAction.Enter, MgNetworkPlayer.GetInstance());
        MgNetworkPlayer.GetInstance().EnterVehicle();
    }
}
