/*
 * Runs one farm field. It keeps per-plant state in data, grows seeded plants over wall-clock time,
 * tests active tool colliders against the nearest plant each frame, and shows or hides plant
 * rendering through Plants. When the local player loads, WaitForPlantData builds a CullingGroup
 * whose distance bands come from Fields.GetLODDistances, and that group's events drive Show and
 * Hide. Game-start and field-change events restart the PlantChecker growth loop for unlocked
 * fields. Fields reads the needUpdate and needTextureUpdate flags when autosaving, and SetPlants
 * packs plant state into ints and sends it to a network player in chunks.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class Field : NetworkBehaviour {
	public Transform testObject;
	/// <summary>
	/// SetUpCullingGroup creates this per game and DisableGroup releases it; it is null before the
	/// local player loads and after the game ends.
	/// </summary>
	private CullingGroup group;
	
	/// <summary>
	/// Serializable snapshot of one plant's state; Fields.Save writes an array of these per field
	/// and Fields.Load copies them back onto data by array position.
	/// </summary>
	[System.Serializable]
	public struct PlantData
	{
		public ushort index;
		public sbyte plantType;
		public byte plantStage;
		public uint plantTime;
		public byte quantity;
		public bool isFertilized;
	}

	public enum AiDirection
	{
		longerSide,
		shorterSide
	}
	
	[HideInInspector]
	public Renderer _render;

	/// <summary>
	/// Plant grid in column-major order, where entry x * fieldHeight + y is column x, row y;
	/// FindNearestData depends on this layout to turn a grid cell into an index.
	/// </summary>
	public PlantObject[] data;
	[Header("Defaults")]
	public sbyte defaultType;
	public byte defaultStage;
	public byte defaultQuantity;

	[Header("Texture")]
	public Texture2D ctrlTexture;
	public RenderTexture texture;
	
	[Header("State")]
	public bool isActive;
	/// <summary>
	/// PlantChecker sets this whenever a plant advances; Fields.SaveFields writes the plant data
	/// and then clears it.
	/// </summary>
	public bool needUpdate;
	/// <summary>
	/// Fields.SaveFields clears this only when SaveTexure returns bytes.
	/// </summary>
	public bool needTextureUpdate;

	/// <summary>
	/// Last renderer visibility seen by CheckVisibility; StateChangedMethod and
	/// Fields.RefreshFields also write it.
	/// </summary>
	public bool fieldVisible;
	public bool fieldVisible2;

	public FarmField fieldObject;
	
	[Header("AI")]
	public AiDirection aiDirection;
	public List<CarUserControl> aiControllers;

	public bool isUnlocked;
	Collider fieldCollider;

	public bool fieldsInited;

	public double stageChangeTime = 10d;
	public int maxStages = 4;

	[Header("Field Size")]
	public int fieldWidth = 10;
	public int fieldHeight = 10;
	public float density = 1f;

	/// <summary>
	/// -1 marks the field's plants as hidden; CheckVisibility and Fields.RefreshFields reset it
	/// when they hide plants.
	/// </summary>
	public int lastLODIndex = -1;

	[Header("Data")]
	public float currentDistance = Mathf.Infinity;
	public List<GameObject> boundPlants = new List<GameObject>();
	
	PlantObject nearestPlant;
	Vector2 pos;

	private void OnEnable()
	{
		EventsManager.OnFieldChangeAction += FieldRefresh;
		EventsManager.OnPlayerLoaded += PlayerLoaded;
		GameController.OnGameStarted += FieldInit;
		EventsManager.OnGameEnded += GameEnded;
	}
	
	/// <summary>
	/// Builds a group with one bounding sphere centred on the field that covers its collider's
	/// horizontal footprint. The radius is half the diagonal of the rounded-up bounds: bounds of
	/// 29.2 by 39.6 become 30 and 40, giving a diagonal of 50 and a radius of 25. The sphere array
	/// has room for ten, but only the first is counted.
	/// </summary>
	private void SetUpCullingGroup () {
		// A client's group outlives its game (the game's end reaches the server's fields only).
		DisableGroup();
		group = new CullingGroup();
		float x = Mathf.Ceil(fieldCollider.bounds.size.x);
		float z = Mathf.Ceil(fieldCollider.bounds.size.z);
		
		
		float fullD = Mathf.Sqrt(Mathf.Pow(x,2) + Mathf.Pow(z,2));	

		BoundingSphere[] spheres = new BoundingSphere[10];
		spheres[0] = new BoundingSphere(transform.position,fullD/2f);
		group.SetBoundingDistances(Fields.GetInstance().GetLODDistances());
		
		group.SetBoundingSpheres(spheres);
		group.SetBoundingSphereCount(1);

		// DisableGroup undoes both subscriptions together, so settings changes reach a field only
		// while it has a group.
		group.onStateChanged += StateChangedMethod;
		GameSettings.OnGameSettingsChanged += RecalculateBoundingDistances;
		string s = string.Empty;
		for(int i = 0; i < Fields.GetInstance().GetLODDistances().Length; i++)
		{
			s += Fields.GetInstance().GetLODDistances()[i];
		}
	}

	private void OnDisable()
	{
		EventsManager.OnFieldChangeAction -= FieldRefresh;
		EventsManager.OnPlayerLoaded -= PlayerLoaded;
		GameController.OnGameStarted -= FieldInit;
		EventsManager.OnGameEnded -= GameEnded;
		DisableGroup();
	}

	/// <summary>
	/// Does nothing when no group exists, so repeated calls from OnDisable, GameEnded and
	/// SetUpCullingGroup release at most one group and one settings subscription.
	/// </summary>
	private void DisableGroup()
	{
		if (group != null)
		{
			group.onStateChanged -= StateChangedMethod;
			group.Dispose();
			group = null;
			GameSettings.OnGameSettingsChanged -= RecalculateBoundingDistances;
		}
	}

	/// <summary>
	/// Reapplies the distances for the current graphics quality. GetLODDistances also refreshes
	/// Fields.fieldLODLength, which StateChangedMethod compares band indexes against.
	/// </summary>
	private void RecalculateBoundingDistances()
	{
		group.SetBoundingDistances(Fields.GetInstance().GetLODDistances());
	}
	
	/// <summary>
	/// Only the local player's load starts the culling setup; the coroutine is started by name so
	/// that Clear can stop it.
	/// </summary>
	private void PlayerLoaded(Player player)
	{
		if(player != null)
		{
			MgNetworkPlayer netPlayer = player.GetComponent<MgNetworkPlayer>();
			if(netPlayer != null)
			{
				if(netPlayer.isLocalPlayer)
				{
					StartCoroutine("WaitForPlantData",netPlayer);
				}	
			}
		}
	} 
	
	IEnumerator WaitForPlantData(MgNetworkPlayer netPlayer)
	{
		// Waits one frame at a time until fieldsInited is set, unless this instance is the server,
		// which continues at once.
		while(!fieldsInited && !Network.isServer)
		{
			yield return new WaitForEndOfFrame();
		}
		if(netPlayer != null)
		{
			// In multiplayer the local-player check is repeated after the wait; single-player sets
			// up the group without it.
			if(GameController.getInstance().muliplayerGame)
			{
				if(netPlayer.isLocalPlayer)
				{
					SetUpCullingGroup();
					// The group culls against the player's camera and measures its distance bands
					// from that camera's transform.
					group.targetCamera = Player.GetInstance().playerCamera;
					group.SetDistanceReferencePoint (Player.GetInstance().playerCamera.transform);
					
				}
			}else
			{
				SetUpCullingGroup();
				group.targetCamera = Player.GetInstance().playerCamera;
				group.SetDistanceReferencePoint (Player.GetInstance().playerCamera.transform);
			}
		}
	}

	/// <summary>
	/// Releases the culling group and forgets the AI controllers; plant state and running
	/// coroutines stay until Clear.
	/// </summary>
	private void GameEnded() {
		DisableGroup();
		aiControllers.Clear();
	}
	
	/// <summary>
	/// For each active tool collider, looks up the plant nearest its ground position. If that plant
	/// is within one unit and the tool is attached to a vehicle, it tells the tool it entered the
	/// plant and flags tedder colliders as triggered. Null entries in activeColliders are skipped.
	/// </summary>
	[Server]
	private void CheckPlants()
	{
		int colliderCount = activeColliders.Count;
		for (int i = 0; i < colliderCount; i++)
		{
			if(activeColliders[i] != null)
			{
				// Plant positions are 2D with y holding world z, so the collider is projected onto
				// the ground plane.
				pos = new Vector2(activeColliders[i].transform.position.x, activeColliders[i].transform.position.z);
				nearestPlant = FindNearestData(pos);
				
				if (nearestPlant != null)
				{
					// FindNearestData can return the last plant it examined even without a match,
					// so this distance test is what confirms contact.
					float dist = Vector2.Distance(pos, nearestPlant.position);
					if (dist < 1f && activeColliders[i].parent.GetTool().connectedVehicle != null)
					{
						activeColliders[i].parent.TriggerPlantEnter(nearestPlant);
						if (activeColliders[i] is ToolTedderCollider)
						{
							((ToolTedderCollider)activeColliders[i]).isTriggered = true;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Acts only on changes in renderer visibility. On becoming visible it forces an LOD update. On
	/// becoming hidden it hides plants and resets lastLODIndex only while visible is false;
	/// otherwise only fieldVisible is cleared.
	/// </summary>
	private void CheckVisibility()
	{
		if (_render.isVisible != fieldVisible)
		{
			fieldVisible = _render.isVisible;
			if (fieldVisible)
			{
				Fields.GetInstance().UpdateFieldLOD(this, true);
				fieldVisible = true;
			}
			else if (!visible) {
				Plants.GetInstance().Hide(this);
				lastLODIndex = -1;
				fieldVisible = false;
			}
		}
	}
	
	/// <summary>
	/// The tool and visibility checks run every frame, but only while a game is active and the
	/// field is unlocked.
	/// </summary>
	private void Update()
	{

		if (GameController.getInstance() != null && GameController.getInstance().isGameActive && IsUnlocked)
		{
			CheckPlants();
			CheckVisibility();			
		}
	}
	
	/// <summary>
	/// Caches the renderer and collider; SetUpCullingGroup reads the collider's bounds.
	/// </summary>
	private void Awake()
	{
		_render = GetComponent<Renderer>();
		fieldCollider = transform.GetComponent<Collider>();
	}

    /// <summary>
    /// currentDistance is a band index into the distances from GetLODDistances, and only indexes
    /// below fieldLODLength (the number of configured distances) count as in range. For distances
    /// 20, 50 and 100, fieldLODLength is 3 and bands 0 to 2 pass. A band change while visible shows
    /// plants at the new band. Becoming visible shows them at the band, or at 1 when out of range,
    /// and becoming invisible hides them. Locked fields ignore every event.
    /// </summary>
    void StateChangedMethod(CullingGroupEvent evt)
    {
		if(evt.previousDistance != evt.currentDistance)
		{
			if(evt.isVisible && IsUnlocked)
			{
				if(evt.currentDistance < Fields.GetInstance().fieldLODLength)
				{
					visible = true;
					Plants.GetInstance().Show(this,evt.currentDistance);
				}
			}
		}
		if(evt.hasBecomeVisible && IsUnlocked)
		{
			
			if(evt.currentDistance < Fields.GetInstance().fieldLODLength)
			{
				visible = true;
				Plants.GetInstance().Show(this,evt.currentDistance);
			}else
			{
				Plants.GetInstance().Show(this,1);
			}
		}
		if(evt.hasBecomeInvisible && IsUnlocked)
		{
			visible = false;
			
			Plants.GetInstance().Hide(this);
			fieldVisible = false;
		}
    }

	private void Start() {
	}
	
	/// <summary>
	/// Bisection over the column-major grid. cfX and cfY shift a centred cell, with index =
	/// floor((n+cfY)/2) + n*floor((m+cfX)/2), and each pass moves them by a halving step m/2^(i+1)
	/// or n/2^(i+1) toward the target. It stops when both axes are within 0.5 or after ten passes.
	/// On a 10 by 10 grid it starts at 5 + 10*5 = 55; a target to the right adds 5 to cfX, giving
	/// column floor(15/2) = 7 and index 75.
	/// </summary>
	public PlantObject FindNearestData(Vector2 position) {
		int m = fieldWidth;
		int n = fieldHeight;
		

		float cfX = 0f;
		float cfY = 0f;
		float fractionX = 0f;
		float fractionY = 0f;

		int index = 0;
		bool foundX = false;
		bool foundY = false;

		PlantObject current = null;

		int i = 0;
		int offset = 0;
		// For even heights the upward clamp on cfY is n - 1 instead of n.
		if (n % 2 == 0) {
			offset = 1;
		}
		while ((!foundX || !foundY) && i < 10) {
			index = Mathf.FloorToInt((n + cfY) / 2) + n * Mathf.FloorToInt((m + cfX) / 2);
			// An index past the end leaves cfX and cfY unchanged, so the remaining passes repeat
			// it. The result is the last plant read, or null if none was.
			if (index < data.Length) {
				current = data[index];
				// Once an axis matches it is never moved again, even when later passes read other
				// plants.
				if (Mathf.Abs(position.x - current.position.x) <= 0.5f) {
					foundX = true;
				} else if (!foundX) {
					foundX = false;

					if (position.x > current.position.x) {
						fractionX = m / Mathf.Pow(2, i + 1);
						if (Mathf.Abs(fractionX + cfX) < m) {
							cfX += Mathf.Round(fractionX);
						} else {
							cfX = m * Mathf.Sign(cfX);
						}
					} else {
						fractionX = m / Mathf.Pow(2, i + 1);
						if (Mathf.Abs(fractionX + cfX) >= 0f) {
							cfX -= Mathf.Round(fractionX);
						} else {
							cfX = 0f;
						}
					}
				}

				if (Mathf.Abs(position.y - current.position.y) <= 0.5f)  {
					foundY = true;
				} else if (!foundY) {
					foundY = false;

					if (position.y > current.position.y) {
						fractionY = n / Mathf.Pow(2, i + 1);
						if (Mathf.Abs(Mathf.Round(fractionY) + cfY) < n - offset) {
							cfY += Mathf.Round(fractionY);
						} else {
							cfY = (n - offset) * Mathf.Sign(cfY);
						}
					} else {
						fractionY = n / Mathf.Pow(2, i + 1);
						cfY -= Mathf.Round(fractionY);
					}
				}
			}
			i++;
		}

		return current;
	}
	
	/// <summary>
	/// Packs each plant into the int at its own index. Bit 0 is zero, bit 1 is fertilized, bits 2
	/// to 5 are the stage, bits 6 to 9 the type, and bit 10 up the quantity. Quantity 3, type 2,
	/// stage 1, fertilized gives 3*1024 + 2*64 + 1*4 + 2 = 3206. Stage and type fit their bits only
	/// below 16, and every index must be below plantData.Length.
	/// </summary>
	public void SetPlants(PlantObject[] plantData, GameObject callingPlayerObject)
	{
		time = new uint[plantData.Length];
		infos = new int[plantData.Length];
		for (int i = 0; i < plantData.Length; i++)
		{
			infos[plantData[i].index]  = plantData[i].quantity;
			infos[plantData[i].index]  = infos[plantData[i].index] << 4;
			infos[plantData[i].index]  += plantData[i].plantType;
			infos[plantData[i].index]  = infos[plantData[i].index] << 4;
			infos[plantData[i].index]  += plantData[i].plantStage;
			infos[plantData[i].index]  = infos[plantData[i].index] << 1;
			infos[plantData[i].index]  += plantData[i].isFertilized ? 1 : 0;
			infos[plantData[i].index]  = infos[plantData[i].index] << 1;
			time[plantData[i].index] = plantData[i].plantTime;
		}
		// Both arrays go to the calling player in slices of at most 200 entries, each tagged with
		// this field's index and the slice start; 450 plants are sent as 200 at 0, 200 at 200 and
		// 50 at 400.
		int partsSize = 200;
		
		MgNetworkPlayer netPlayer = callingPlayerObject.GetComponent<MgNetworkPlayer>();
		
		for (int i = 0; i < time.Length; i += partsSize)
		{
		   tempTime = new uint[(time.Length - i > partsSize) ? partsSize : time.Length - i];
		   tempInfos = new int[(time.Length - i > partsSize) ? partsSize : time.Length - i];
		   System.Array.Copy(time, i, tempTime, 0, tempTime.Length);
		   System.Array.Copy(infos, i, tempInfos, 0, tempInfos.Length);

		   netPlayer.FieldPartInit(index, i, tempTime, tempInfos);
		   
		}
	}

	/// <summary>
	/// Runs on game start for unlocked fields. It toggles an existing culling group off and on and
	/// restarts the growth loop; stopping by name first keeps a single PlantChecker running.
	/// </summary>
	public void FieldInit() {
		if (fieldObject.IsUnlocked || fieldObject.unlocked)
		{
			if (group != null)
			{
				group.enabled = false;
				group.enabled = true;
			}
			StopCoroutine("PlantChecker");
			StartCoroutine("PlantChecker");
		}
	}
	

	/// <summary>
	/// Same restart as FieldInit, but only when the event names this field's FarmField and that
	/// field is unlocked; the local isUnlocked flag is not consulted here.
	/// </summary>
	public void FieldRefresh(FarmField farmField)
	{
		if (farmField == fieldObject && fieldObject.IsUnlocked)
		{
			if (group != null)
			{
				group.enabled = false;
				group.enabled = true;
			}
			StopCoroutine("PlantChecker");
			StartCoroutine("PlantChecker");
		}
	}
	

	/// <summary>
	/// Reads true when either the local flag or the farm field is unlocked; writing updates only
	/// the farm field and leaves the local flag as it was.
	/// </summary>
	public bool IsUnlocked
	{
		get
		{
			if (isUnlocked)
			{
				return isUnlocked;
			}
			return fieldObject.IsUnlocked;
		}

		set
		{
			fieldObject.IsUnlocked = value;
		}
	}
	
	/// <summary>
	/// Set by culling-group events; while true, CheckVisibility leaves plants shown when the
	/// renderer goes invisible.
	/// </summary>
	public bool visible;
	/// <summary>
	/// Decodes image bytes into a temporary texture, which LoadImage resizes to the image, and
	/// blits it into the render texture. The decoded texture is kept in debugTexture and the
	/// previous one is destroyed.
	/// </summary>
	public void ApplyTexture(byte[] buffer) {
		Texture2D te=new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
		te.LoadImage(buffer);
		Graphics.Blit(te,texture);
		if (debugTexture != null)
		{
			Destroy(debugTexture);
		}
		debugTexture = te;
	}
	
	public void ApplyDefaultTexture() {
		Graphics.Blit(ctrlTexture,texture);
	}
	
	public void LoadTexure() {
		
		StartCoroutine("LoadTextureCoroutine");
	}

	/// <summary>
	/// Retries once per frame until an attempt finishes without an exception. The file name, built
	/// from the field index and save slot, matches the one SaveTexure writes. Without a file, the
	/// default control texture is blitted instead.
	/// </summary>
	IEnumerator LoadTextureCoroutine()
	{
		bool status = false;
		do{
			try{
				string fileName = Application.persistentDataPath + "/field_image_" + index + "_" + GameController.getInstance().currentSlot + ".mg";
				if(MGFile.Exists(fileName))
				{
					byte[] buffer = MGFile.LoadBytes(fileName);
					ApplyTexture(buffer);
				}
				else
				{
					Graphics.Blit(ctrlTexture,texture);
				}
				status = true;
			}catch
			{
			}
			yield return new WaitForEndOfFrame();
		}while(!status);
	}
	
	
	/// <summary>
	/// Copies the render texture to the CPU by making it active for ReadPixels, encodes it as PNG
	/// and writes it under the name LoadTextureCoroutine reads. Returns null for locked fields or
	/// when any step throws, and Fields.SaveFields treats null as a reason to keep
	/// needTextureUpdate set.
	/// </summary>
	public byte[] SaveTexure() {
		if (IsUnlocked)
		{
			try{
				Texture2D image = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
				RenderTexture.active = texture;
				image.ReadPixels(
					new Rect(0,0,texture.width, texture.height), 0, 0);
				RenderTexture.active = null;
				byte[] buffer = image.EncodeToPNG();
				Destroy(image);
				string fileName = Application.persistentDataPath + "/field_image_" + index + "_" + GameController.getInstance().currentSlot.ToString() + ".mg";
				MGFile.SaveBytes(buffer, fileName);
				return buffer;
			}catch(System.Exception)
			{
			}
		}
		return null;
	}
	
	public Texture2D debugTexture;
	/// <summary>
	/// The plants PlantChecker advances; Fields.Load adds every loaded plant with a non-zero type.
	/// </summary>
	public List<PlantObject> seededPlants = new List<PlantObject>();
	
	public void PlantSeeded(PlantObject plant)
	{
		seededPlants.Add(plant);
	}
	
	public void PlantHarvested(PlantObject plant)
	{
		seededPlants.Remove(plant);
	}
	
	/// <summary>
	/// Every five seconds compares Unix time with each plant's plantTime. A plant advances at most
	/// one stage per tick, once elapsed seconds exceed stageChangeTime * (stage + 1); with 10 and
	/// stage 1 that is after 20 seconds. Plants at or above maxStages after the step leave
	/// seededPlants. Removal waits until after the loop because a list cannot change during
	/// foreach.
	/// </summary>
	IEnumerator PlantChecker()
	{
		while(true)
		{
			yield return new WaitForSeconds(5f);
			var epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc); 
			double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;
			plantsToRemove = new List<PlantObject>();
			foreach (PlantObject plant in seededPlants)
			{
				if (timestamp - plant.plantTime > stageChangeTime * (plant.plantStage + 1))
				{
					if (plant != null)
					{
						if (plant.plantStage < maxStages)
						{
							plant.plantStage ++;
							plant.SetStage(plant.plantStage);
							plant.UpdateRender();
							needUpdate = true;
						}
						
						if (plant.plantStage <= maxStages)
						{
							if (isActive)
								plant.UpdateRender();
							if (plant.plantStage == maxStages)
							{
								plantsToRemove.Add(plant);
							}
						}else {
							plantsToRemove.Add(plant);
						}
					}
				}
			}
			foreach (PlantObject plant in plantsToRemove)
			{
				seededPlants.Remove(plant);
			}
		}
	}
	
	List<PlantObject> plantsToRemove;
	public List<ToolCollider> activeColliders = new List<ToolCollider>();

	/// <summary>
	/// Parallel to infos: slot k holds plant k's time, and SetPlants fills both.
	/// </summary>
	uint[] time;

	/// <summary>
	/// Field number used in save-file names and in chunk messages sent to network players.
	/// </summary>
	public int index = 1;
	
	int[] infos;
	
	uint[] tempTime;
	int[] tempInfos;

	List<Vector3> gizmoPositions = new List<Vector3>();
	
	/// <summary>
	/// Draws a green cube for each stored position, each one unit higher than the last.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		if (gizmoPositions.Count > 0)
		{
			float height = 1;
			foreach (Vector3 v3 in gizmoPositions)
			{
				Gizmos.DrawCube(v3 + Vector3.up * height, Vector3.one * 0.99f);
				height++;
			}
		}
	}
	
	/// <summary>
	/// Stops the three name-started coroutines and empties seededPlants; Fields.Clear calls it and
	/// then resets activeColliders.
	/// </summary>
	public void Clear()
	{
		StopCoroutine("PlantChecker");
		StopCoroutine("WaitForPlantData");
		StopCoroutine("LoadTextureCoroutine");
		seededPlants.Clear();
	}
}
