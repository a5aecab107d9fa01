/*
 * Turns harvested grass cells that the active equipment passes over into windrows by sending
 * WindrowPlant for each one; IsCorrectTypeAndStage applies the same stage and type test.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ToolWindrower : Tool
{
    public Material mat; 

    public Transform drawPosition;

    private bool isDrawing = false;

    public float drawSize = 15f;

    private float drawTimer = 0.5f;

    private void Start()
    {
        // check if drawPosition is defined and if not point to this.transform
        if (drawPosition == null)
        {
            drawPosition = transform;
        }
    }

    void Update()
    {
    }

    public override void TriggerPlantEnter(PlantObject plant)
    {
        if (equipment.isActive == false)
        {
            return;
        }
        // Only harvested grass is windrowed; other cells are ignored.
        if (plant.plantStage == (byte)PlantStages.HARVESTED && plant.GetPlantType() == Plants.PlantTypes.GRASS)
        {
            isDrawing = true;
            drawTimer = 0.5f;

            plant.WindrowPlant();
        }
	}

    public override bool IsCorrectTypeAndStage(PlantObject plant)
    {
        return plant.plantStage == (byte)PlantStages.HARVESTED && plant.GetPlantType() == Plants.PlantTypes.GRASS;
    }

}
