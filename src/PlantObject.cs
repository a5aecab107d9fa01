/*
 * Holds the state of one crop cell on a field and changes it through paired calls. Each action
 * method passes the field, this cell, the name of the matching Rpc method and its arguments as
 * strings to MgNetworkPlayer.SendFieldMsg. The Rpc method then updates stage, type, time, quantity
 * or fertilizer as needed, refreshes the pooled 3D renderer through Plants.UpdateRender, stamps a
 * brush into the field's render texture with Draw, and flags the field for update. Most Rpc
 * methods do nothing while currentField is null.
 */
using UnityEngine;
using System;

[Serializable]
public class PlantObject
{
    /// <summary>
    /// Position of this cell in its field's data array; Plants.UpdateRender receives it, and
    /// ToolTedder and PlantsDataxxx.SetPlants use it to index arrays.
    /// </summary>
    public ushort index;
    public sbyte plantType = (sbyte)Plants.PlantTypes.NOTHING;
    public byte plantStage = (byte)PlantStages.PLOWED;
    /// <summary>
    /// Whole seconds since the Unix epoch when the cell was seeded or baled; the other stage
    /// changes set it to zero.
    /// </summary>
    public uint plantTime = 0;
    /// <summary>
    /// Amount of cut crop lying on the cell, capped at 255 by RpcTedderPlant.
    /// </summary>
    public byte quantity = 0;
    public bool isFertilized = false;
    public Vector2 position;
    /// <summary>
    /// The runtime-only fields below are excluded from serialization; Plants.Show and Plants.Hide
    /// set visibility and the pooled renderer, and PlantsDataxxx.Awake sets the render position.
    /// </summary>
    [NonSerialized]
    public bool isVisible;
    [NonSerialized]
    public Renderer render;
    [NonSerialized]
    public Vector3 renderPosition;
    [NonSerialized]
    public Field currentField;
    /// <summary>
    /// Lets RpcSetPlantData refresh the renderer only on its first call.
    /// </summary>
    public bool initRequired = true;
    private float size = 9;
    private static bool drawOne = false;
    public void UpdateRender()
    {
        Plants.GetInstance().UpdateRender(index, this);
    }

    public void RpcSetPlantData()
    {
        if (initRequired)
        {
            UpdateRender();
            initRequired = false;
        }
    }

    public void SetStage(int stageNum)
    {
        if (MgNetworkPlayer.GetInstance() != null)
        {
            MgNetworkPlayer.GetInstance().SendFieldMsg(currentField, this, "RpcSetStage", Convert.ToString(stageNum));
        }
    }

    public void RpcSetStage(int stageNum)
    {
        if (currentField != null)
        {
            plantStage = (byte)stageNum;
            // Only the ELEVATOR stage repaints the ground; other stages just store the value and
            // leave the renderer as it was.
            if (stageNum == (byte)PlantStages.ELEVATOR)
            {
                if (GetPlantType() == Plants.PlantTypes.GRASS)
                {
                    Draw(Plants.GetInstance().growGrassBrush);
                }
                else
                {
                    Draw(Plants.GetInstance().plowedBrush);
                }
            }
        }
    }

    public void SetPlant(Plants.PlantTypes plantType)
    {
        MgNetworkPlayer.GetInstance().SendFieldMsg(currentField, this, "RpcSetPlant", Convert.ToString((int)plantType));
    }

    public void RpcSetPlant(Plants.PlantTypes plantTypeArg)
    {
        if (currentField != null)
        {
            plantType = (sbyte)plantTypeArg;
            DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            plantTime = (uint)(System.DateTime.UtcNow - epochStart).TotalSeconds;
            currentField.PlantSeeded(this);
        }
    }

    public void PlowPlant()
    {
        MgNetworkPlayer.GetInstance().SendFieldMsg(currentField, this, "RpcPlowPlant");
    }

    public void RpcPlowPlant()
    {
        if (currentField != null)
        {
            // Reset to a bare plowed cell with quantity left untouched; UpdateRender then disables
            // the renderer because PLOWED is a hidden stage.
            plantStage = (byte)PlantStages.PLOWED;
            plantTime = 0;
            plantType = (sbyte)Plants.PlantTypes.NOTHING;
            isFertilized = false;
            currentField.PlantHarvested(this);

            UpdateRender();
            Draw(Plants.GetInstance().plowedBrush);
            currentField.needUpdate = true;
        }
    }

    public void SeedPlant()
    {
        MgNetworkPlayer.GetInstance().SendFieldMsg(currentField, this, "RpcSeedPlant");
    }

    public void RpcSeedPlant()
    {
        if (currentField != null)
        {
            // Seeding only repaints the ground; type, stage and time are not changed here.
            currentField.needUpdate = true;
            currentField.needTextureUpdate = true;
            Draw(Plants.GetInstance().seedBrush);
        }
    }

    public void WindrowPlant()
    {
        MgNetworkPlayer.GetInstance().SendFieldMsg(currentField, this, "RpcWindrowPlant");
    }

    public void RpcWindrowPlant()
    {
        if (currentField != null)
        {
            // Windrowing keeps type and quantity, changes only stage and time, and does not call
            // UpdateRender.
            plantStage = (byte)PlantStages.WINDROW;
            plantTime = 0;
            Draw(Plants.GetInstance().tedderBrush);
            currentField.needUpdate = true;
            currentField.needTextureUpdate = true;
        }
    }

    public void TedderPlant(int quantity, sbyte plantType, byte plantStage)
    {
        MgNetworkPlayer.GetInstance().SendFieldMsg(currentField, this, "RpcTedderPlant", Convert.ToString(quantity), Convert.ToString((int)plantType), Convert.ToString((int)plantStage));
    }

    public void RpcTedderPlant(int quantity, sbyte plantType, byte plantStage)
    {


        if (currentField != null)
        {
            
            // The incoming type is compared before this.plantType is overwritten below, so
            // quantities merge only for the same crop: 9 grass arriving on a cell holding 9 grass
            // gives 18, while 9 grass on a cell holding 6 wheat replaces it with 9.
            if (this.plantType == plantType)
            {
                quantity += this.quantity;
            }
            // Clamping happens before the byte cast, so the sum saturates: 250 existing plus 10
            // incoming gives 260, stored as 255.
            this.quantity = (byte)Mathf.Min(quantity, byte.MaxValue);
            // Grass keeps the stage the tedder picked up; other crops always land as WINDROW.
            if (plantType == (sbyte)Plants.PlantTypes.GRASS)
            {
                this.plantStage = plantStage;
            } else
            {
                this.plantStage = (byte)PlantStages.WINDROW;
            }
            plantTime = 0;
            this.plantType = plantType;
            UpdateRender();
            if (plantType == (sbyte)Plants.PlantTypes.GRASS)
            {
                Draw(Plants.GetInstance().windrowBrush);
            } else
            {
                Draw(Plants.GetInstance().growBrush);
            }
            currentField.needUpdate = true;
            currentField.needTextureUpdate = true;
        }
    }

    public void HarvestPlant()
    {
        MgNetworkPlayer.GetInstance().SendFieldMsg(currentField, this, "RpcHarvestPlant");
    }

    public void RpcHarvestPlant()
    {
        if (currentField != null)
        {
            if (Player.GetInstance() == null || currentField == null)
            {
                return;
            }
            plantStage = (byte)PlantStages.HARVESTED;
            plantTime = 0;
            currentField.PlantHarvested(this);
            UpdateRender();
            if (GetPlantType() == Plants.PlantTypes.GRASS)
            {
                Draw(Plants.GetInstance().harvestGrassBrush);
            }
            else
            {
                Draw(Plants.GetInstance().growBrush);
                currentField.needTextureUpdate = true;
            }
            currentField.needUpdate = true;
        }
    }

    public void BalerPlant()
    {
        MgNetworkPlayer.GetInstance().SendFieldMsg(currentField, this, "RpcBalerPlant");
    }

    public void RpcBalerPlant()
    {
        if (currentField != null)
        {
            // Baling returns the cell to PLOWED and restarts the timer. Grass then counts as
            // reseeded on the field. Any other crop is cleared through ClearPlant, which goes out
            // as a new network message rather than changing the cell here.
            plantStage = (byte)PlantStages.PLOWED;
            DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            plantTime = (uint)(System.DateTime.UtcNow - epochStart).TotalSeconds;
            UpdateRender();
            if (plantType == (sbyte)Plants.PlantTypes.GRASS)
            {
                Draw(Plants.GetInstance().seedBrush);
                currentField.PlantSeeded(this);
                currentField.needUpdate = true;
            } else
            {
                ClearPlant(true);
            }
        }
    }

    public void ClearPlant(bool draw = true)
    {
        // The draw flag travels as "1" or "0" because all arguments are sent as strings.
        MgNetworkPlayer.GetInstance().SendFieldMsg(currentField, this, "RpcClearPlant", (draw ? "1" : "0"));
    }

    public void RpcClearPlant(bool draw = true)
    {
        if (currentField != null)
        {
            // A cleared cell is EMPTY with no crop and quantity 1, unlike a plowed cell, whose
            // quantity is left as it was.
            plantStage = (byte)PlantStages.EMPTY;
            plantTime = 0;
            plantType = (sbyte)Plants.PlantTypes.NOTHING;
            quantity = 1;
            isFertilized = false;
            UpdateRender();
            if (draw)
            {
                Draw(Plants.GetInstance().emptyBrush);
            }
            currentField.needUpdate = true;
        }
    }

    public void FertilizePlant()
    {
        MgNetworkPlayer.GetInstance().SendFieldMsg(currentField, this, "RpcFertilizePlant");
    }

    public void RpcFertilizePlant()
    {
        if (currentField != null)
        {
            isFertilized = true;
            Draw(Plants.GetInstance().fertilizeBrush);
            currentField.needUpdate = true;
        }
    }

    public Plants.PlantTypes GetPlantType()
    {
        // Values outside 0 to 6, negatives included, fall back to NOTHING; the cases follow the
        // order of the PlantTypes enum.
        switch (plantType)
        {
            case 0:
                return Plants.PlantTypes.NOTHING;
            case 1:
                return Plants.PlantTypes.CORN;
            case 2:
                return Plants.PlantTypes.WHEAT;
            case 3:
                return Plants.PlantTypes.RAPE;
            case 4:
                return Plants.PlantTypes.GRASS;
            case 5:
                return Plants.PlantTypes.BEETROOT;
            case 6:
                return Plants.PlantTypes.POTATO;
            default:
                return Plants.PlantTypes.NOTHING;
        }   
    }

    public void Draw(Texture2D texture)
    {
        float size = Mathf.Max(currentField.fieldHeight, currentField.fieldWidth);
        // Brush size in pixels is the texture size divided by the number of cells along that axis;
        // e.g. a 1024-pixel texture with fieldWidth 64 at density 2 gives 1024 / 32 = 32 pixels.
        // The Rect below uses height for its horizontal extent and width for its vertical one,
        // matching the swapped axes of pos.
        float width = currentField.texture.width / (currentField.fieldWidth / currentField.density);
        float height = currentField.texture.height / (currentField.fieldHeight / currentField.density);
        currentField.needTextureUpdate = true;
        Vector3 localPos = currentField.transform.InverseTransformPoint(new Vector3(position.x, (currentField.transform.position.y), position.y));
        // Local x is mirrored, then both coordinates are divided by 20 and shifted by 0.5, which
        // maps local -10..10 onto 0..1; e.g. local x 5 becomes -5, then -0.25, then 0.25.
        localPos.x *= -1;
        localPos.x /= 20f;
        localPos.y /= 20f;
        localPos.x += 0.5f;
        localPos.y += 0.5f;
        // Graphics.DrawTexture draws into the active render target, so the field texture is made
        // active first.
        RenderTexture.active = currentField.texture;
        // Axes are swapped: the texture's x comes from the normalised local y and its y from the
        // normalised local x, and each is then scaled to pixels.
        Vector2 pos = new Vector2(localPos.y, localPos.x);
        pos.x *= currentField.texture.width;
        pos.y *= currentField.texture.height;
        // The pixel matrix puts the origin at the top left with y growing downward; PopMatrix
        // restores the previous GL state afterwards.
        GL.PushMatrix(); // Save the current GL state
        GL.LoadPixelMatrix(0, currentField.texture.width, currentField.texture.height, 0); // Setup the ortho view that matches pixel size
        Plants.GetInstance().drawMaterial.SetTexture("_MainTex", texture);
        Graphics.DrawTexture(new Rect((pos.x - (height / 2)), (pos.y - (width / 2)), height, width), texture, Plants.GetInstance().drawMaterial);
        GL.PopMatrix();
    }

}
