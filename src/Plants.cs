/*
 * Scene-wide singleton that turns field cell data into visible crops. Show and Hide walk a field's
 * cell array, mark cells visible or hidden, and take renderers from or return them to PoolManager.
 * UpdateRender then picks a material set by crop type and a material by growth stage. It also
 * stores the brush textures and draw material that PlantObject.Draw stamps onto field textures,
 * along with the FarmProduct for each crop type.
 */
using System.Collections.Generic;
using UnityEngine.Networking;
using System;
using UnityEngine;

public class Plants : MonoBehaviour
{
    public Transform waypoints;

    /// <summary>
    /// Values 0 to 6 are what PlantObject stores as a raw sbyte and what GetPlantType decodes; DIRT
    /// is another name for NOTHING, value 0.
    /// </summary>
    public enum PlantTypes
    {
        NOTHING,
        CORN,
        WHEAT,
        RAPE,
        GRASS,
        BEETROOT,
        POTATO,
        DIRT = NOTHING
    }

    public Renderer[] plantsRenderer;

    public Field currentField;

    public FarmProduct corn;
    public FarmProduct wheat;
    public FarmProduct rape;
    public FarmProduct grass;
    public FarmProduct beetroot;
    public FarmProduct potato;

    public List<Field> visibleFields = new List<Field>();

    public Texture2D tedderBrush;

    public Texture2D tedderGrassBrush;

    public Texture2D windrowBrush;

    public Texture2D windrowGrassBrush;

    public Texture2D harvestBrush;

    public Texture2D harvestGrassBrush;

    public Texture2D seedBrush;

    public Texture2D emptyBrush;

    public Texture2D plowedBrush;

    public Texture2D manuredBrush;

    public Texture2D growBrush;

    public Texture2D growGrassBrush;

    public Texture2D fertilizeBrush;

    public GameObject baleObject;

    public GameObject grassBaleObject;

    public Material[] cornMats;

    public Material[] wheetMats;

    public Material[] rapeMats;

    public Material[] grassMats;

    public Material[] beetrootMats;

    public Material[] potatoMats;

    public Material drawMaterial;

    private static Plants _instance = null;

    private Camera _mainCamera = null;

    private Material[] mats = new Material[5];

    private PlantObject plantData;

    private PlantObject tmpPlantData;

    private int tmpPlantCount;

    private PoolManager tmpPoolManager;

    private Renderer plantRenderer;

    /// <summary>
    /// Found with FindObjectOfType and cached; the lookup repeats only while the cached value is
    /// null.
    /// </summary>
    public static Plants GetInstance()
    {
        if (_instance == null)
        {
            _instance = (Plants)FindObjectOfType(typeof(Plants));
        }

        return _instance;
    }

    void Awake()
    {
        // Collects the Renderer of each direct child in child order; a child without one leaves a
        // null entry.
        plantsRenderer = new Renderer[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            plantsRenderer[i] = transform.GetChild(i).GetComponent<Renderer>();
        }
        _mainCamera = Camera.main;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.black;
    }

    /// <summary>
    /// Any type without its own product, NOTHING included, falls back to corn.
    /// </summary>
    public FarmProduct GetProductByType(PlantTypes type)
    {
        switch (type)
        {
            case PlantTypes.CORN:
                return corn;
            case PlantTypes.WHEAT:
                return wheat;
            case PlantTypes.RAPE:
                return rape;
            case PlantTypes.GRASS:
                return grass;
            case PlantTypes.BEETROOT:
                return beetroot;
            case PlantTypes.POTATO:
                return potato;
            default:
                return corn;
        }
    }

    /// <summary>
    /// Marks the field active and always returns true.
    /// </summary>
    public bool Show(Field field, int plantsReduction = 1)
    {
        field.isActive = true;
        int length = field.data.Length;
        int r = 0;
        for (int i = 0; i < length; i++)
        {
            plantData = field.data[i];
            // Each cell is kept with probability 1/(plantsReduction+1): Random.Range with int
            // arguments excludes the upper bound, so r runs from 0 to plantsReduction. With 0
            // every cell shows, with 1 about half, and with 3 about a quarter. Cells not kept
            // return their renderer to the pool.
            r = UnityEngine.Random.Range(0, plantsReduction + 1);
            if (r == 0)
            {
                plantData.isVisible = true;
                // A cell gets its field reference on first display if it is still missing; the Rpc
                // methods need it before they act.
                if (plantData.currentField == null)
                {
                    plantData.currentField = field;
                }
                UpdateRender(plantData.index, plantData);
            }
            else
            {
                if (plantData.render != null)
                {
                    PoolManager.GetInstance().Destroy(plantData.render);
                    plantData.render = null;
                }
                plantData.isVisible = false;
            }
            
        }
        return true;
    }

    public void Hide(Field field)
    {
        tmpPlantCount = field.data.Length;
        // The pool manager is looked up once and reused on later calls.
        if (tmpPoolManager == null)
        {
            tmpPoolManager = PoolManager.GetInstance();
        }
        for (int i = 0; i < tmpPlantCount; i++)
        {
            tmpPlantData = field.data[i];
            tmpPlantData.isVisible = false;
            if (tmpPlantData.render != null)
            {
                tmpPoolManager.Destroy(tmpPlantData.render);
                tmpPlantData.render = null;
            }
        }
    }

    private Field GetNearestField()
    {
        Field nearestField = null;
        float minDistance = 0f;
        foreach (Field field in visibleFields)
        {
            if (minDistance == 0f)
            {
                nearestField = field;
                if (_mainCamera != null)
                {
                    minDistance = Vector3.Distance(_mainCamera.transform.position, field.gameObject.transform.position);
                }
            }
            else
            {
                if (_mainCamera != null )
                {
                    float distance = Vector3.Distance(_mainCamera.transform.position, field.gameObject.transform.position);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearestField = field;
                    }
                }
            }
        }
        return nearestField;
    }

    /// <summary>
    /// Forwards to the assigned field and is ignored when none is set.
    /// </summary>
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
    /// Only visible cells get a renderer. One is spawned from the pool at renderPosition when
    /// missing, and if the pool returns none the method stops without changes.
    /// </summary>
    public void UpdateRender(int index, PlantObject data)
    {
        if (data.isVisible)
        {
            if (data.render == null)
            {
                plantRenderer = PoolManager.GetInstance().Spawn(data.renderPosition, Quaternion.identity);
                if (plantRenderer != null)
                {

                    data.render = plantRenderer;
                }
            }
        } else
        {
            return;
        }
        if (data.render == null)
        {
            return;
        }

        // mats is pointed at the chosen crop's array; a cell with no crop, or with any unlisted
        // type, has its renderer disabled.
        switch (data.plantType)
        {
            case (sbyte)PlantTypes.CORN:
                mats = cornMats;
                break;
            case (sbyte)PlantTypes.WHEAT:
                mats = wheetMats;
                break;
            case (sbyte)PlantTypes.RAPE:
                mats = rapeMats;
                break;
            case (sbyte)PlantTypes.GRASS:
                mats = grassMats;
                break;
            case (sbyte)PlantTypes.BEETROOT:
                mats = beetrootMats;
                break;
            case (sbyte)PlantTypes.POTATO:
                mats = potatoMats;
                break;
            default:
                data.render.enabled = false;
            return;
        }

        // Growth stages map to material slots 0 to 4: START, MIDDLE, END, ELEVATOR, then HARVESTED
        // for every crop except grass. Each material array therefore needs five entries, or four
        // for grass. PLOWED, EMPTY, WINDROW and harvested grass are hidden; any other stage leaves
        // the renderer as it was.
        switch (data.plantStage)
        {
            case (byte)PlantStages.PLOWED:
                data.render.enabled = false;
                break;
            case (byte)PlantStages.START:
                data.render.enabled = true;
                data.render.material = mats[0];
                break;
            case (byte)PlantStages.MIDDLE:
                data.render.enabled = true;
                data.render.material = mats[1];
                break;
            case (byte)PlantStages.END:
                data.render.enabled = true;
                data.render.material = mats[2];
                break;
            case (byte)PlantStages.ELEVATOR:
                data.render.enabled = true;
                data.render.material = mats[3];
                break;
            case (byte)PlantStages.HARVESTED:
                if (data.GetPlantType() != Plants.PlantTypes.GRASS)
                {
                    data.render.enabled = true;
                    data.render.material = mats[4];
                } else
                {
                    data.render.enabled = false;
                }
                break;
            case (byte)PlantStages.EMPTY:
                data.render.enabled = false;
                break;
            case (byte)PlantStages.WINDROW:
                data.render.enabled = false;
                break;
        }
    }
}
