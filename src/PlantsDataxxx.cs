/*
 * Owns a field's array of crop cells, prepares them on load, packs their state for network
 * transfer and finds the cell nearest a point. Awake jitters each cell's render position and
 * resets the cell to corn at ELEVATOR stage. SetPlants encodes every cell into an int and a time,
 * then sends them to MgNetworkPlayer in blocks of 200. Update runs the nearest-cell search each
 * frame for activePoint.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class PlantsDataxxx : MonoBehaviour
{
    [Serializable]
    public class PlantData
    {
        public ushort index;
        public sbyte plantType = (sbyte)Plants.PlantTypes.NOTHING;
        public byte plantStage = (byte)PlantStages.PLOWED;
        public uint plantTime = 0;
        public byte quantity = 0;
        public bool isFertilized = false;
        public Vector2 position;
    }

    public Transform activePoint;

    [Header("Data")]
    public Field currentField;

    public PlantObject[] data;

    private static Camera _mainCamera;

	private void Awake()
	{
		int count = data.Length;
		PlantObject plant = null;
		for (int i = 0; i < count; i++)
		{
			plant = data[i];
			// The render position sits 1 unit above this object, with the cell's x and y mapped to
			// world x and z, and each is shifted by up to 0.1.
			plant.renderPosition = new Vector3 (plant.position.x, transform.position.y + 1f, plant.position.y) + Vector3.left * UnityEngine.Random.Range (-0.1f, 0.1f) + Vector3.forward * UnityEngine.Random.Range (-0.1f, 0.1f);
			plant.plantType = (sbyte)Plants.PlantTypes.CORN;
			plant.plantStage = (byte)PlantStages.ELEVATOR;
			plant.plantTime = 0;
			plant.quantity = 0;
		}
	}

    public void SetPlants(PlantObject[] plantData)
    {
        // Both arrays are indexed by each cell's index field, so the indices must cover 0 to
        // Length-1.
        uint[] times = new uint[plantData.Length];
        int[] informations = new int[plantData.Length];
        for (int i = 0; i < plantData.Length; i++)
        {
            // Packing, low bit first: bit 0 is always 0, bit 1 is fertilized, bits 2-5 are stage,
            // bits 6-9 are type, and higher bits are quantity, so type and stage must fit in 4
            // bits. E.g. quantity 9, type 4, stage 3 and fertilized: 9<<4 = 144, +4 = 148, <<4 =
            // 2368, +3 = 2371, <<1 = 4742, +1 = 4743, <<1 = 9486.
            informations[plantData[i].index] = plantData[i].quantity;
            informations[plantData[i].index] = informations[plantData[i].index] << 4;
            informations[plantData[i].index] += plantData[i].plantType;
            informations[plantData[i].index] = informations[plantData[i].index] << 4;
            informations[plantData[i].index] += plantData[i].plantStage;
            informations[plantData[i].index] = informations[plantData[i].index] << 1;
            informations[plantData[i].index] += (plantData[i].isFertilized == true ? 1 : 0);
            informations[plantData[i].index] = informations[plantData[i].index] << 1;
            times[plantData[i].index] = plantData[i].plantTime;
        }
        // Cells are sent in blocks of at most 200, each with its start offset; 450 cells go as 200
        // at 0, 200 at 200 and 50 at 400.
        int partsSize = 200;
        for (int i = 0; i < times.Length; )
        {
            uint[] partTimes = new uint[times.Length - i > partsSize ? partsSize : times.Length - i];
            int[] partInformations = new int[times.Length - i > partsSize ? partsSize : times.Length - i];
            Array.Copy(times, i, partTimes, 0, partTimes.Length);
            Array.Copy(informations, i, partInformations, 0, partInformations.Length);
            MgNetworkPlayer.GetInstance().FieldPartInit(currentField.index, i, partTimes, partInformations);
            i += partsSize;
        }

    }

    public void PlantSeeded(PlantObject plant)
    {
        if (currentField != null)
        {
            currentField.PlantSeeded(plant);
        }
    }

    public void PlantHarvested(PlantObject plant)
    {
        if (currentField != null)
        {
            currentField.PlantHarvested(plant);
        }
    }

    /// <summary>
    /// Searches a grid taken as 40 cells wide and 30 high, starting at the centre pivot 15 + 29 *
    /// 20 = 595. On each axis where the pivot lies more than 0.5 from the target, the offset moves
    /// toward it by a halving step: 20, 10, 5, 2 on x (Mathf.Round rounds 2.5 to even) and 15, 8,
    /// 4, 2 on y. The search stops when both axes are within 0.5 or after 10 rounds and returns the
    /// last pivot, which may still be off.
    /// </summary>
    public PlantObject FindNearestData(Vector2 position)
    {
        int widthCount = 40;
        int heightCount = 30;
        float cfX = 0;
        float fractionX = 0;
        float fractionY = 0;
        float cfY = 0;
        int pivot = 0;
        bool foundX = false;
        bool foundY = false;
        PlantObject tmpNearestData = null;
        float nearestDistance = 41f * 41f;
        Gizmos.color = Color.red;
        for (int i = 0; (foundX == false || foundY == false) && i < 10; i++)
        {
            pivot = Mathf.RoundToInt((heightCount + cfY) / 2) + (heightCount - 1) * Mathf.RoundToInt((widthCount + cfX) / 2);
            tmpNearestData = data[pivot];
            if (Mathf.Abs(position.x - tmpNearestData.position.x) <= 0.5f)
            {
                foundX = true;
            }
            else
            {
                foundX = false;
                if (position.x > tmpNearestData.position.x)
                {
                    fractionX = Mathf.Round(widthCount / Mathf.Pow(2, i + 1));
                    cfX += fractionX;
                }
                else
                {
                    fractionX = Mathf.Round(widthCount / Mathf.Pow(2, i + 1));
                    cfX -= fractionX;
                }
            }
            if (Mathf.Abs(position.y - tmpNearestData.position.y) <= 0.5f)
            {
                foundY = true;
            }
            else
            {
                foundY = false;
                if (position.y > tmpNearestData.position.y)
                {
                    fractionY = Mathf.Round(heightCount / Mathf.Pow(2, i + 1));
                    cfY += fractionY;
                }
                else
                {
                    fractionY = Mathf.Round(heightCount / Mathf.Pow(2, i + 1));
                    cfY -= fractionY;
                }
            }
        }
        return data[pivot];
    }

    public void Update()
    {

        if (activePoint != null)
        {
            // Horizontal position, with world z used as the 2D y coordinate.
            Vector2 playerPos = new Vector2(activePoint.position.x, activePoint.position.z);
            PlantObject nearestElement = FindNearestData(playerPos);
        }
    }
}
