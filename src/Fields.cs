/*
 * Holds every Field and coordinates their LOD distances and persistence. When the game starts it
 * reloads saved bales and starts an autosave loop. Every 120 seconds that loop writes the bales,
 * the plant data of fields flagged by needUpdate and the textures of fields flagged by
 * needTextureUpdate. Each field's plants are stored in a file named by field index and save slot,
 * and Load restores them or fills in defaults. GetLODDistances supplies culling distances for the
 * current graphics quality and records how many there are for Field.
 */
using System.IO;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Fields : MonoBehaviour {

	[Header("Data")]
	public Field[] fields;

	[Header("LOD")]
	public qualityLOD[] qualitySettingsLOD;
	int levelOfQuality;
	[HideInInspector]
	public int fieldLODLength;
	
	public Transform tmpPlayerPosition;
	
	[Serializable]
	public class qualityLOD
	{
		public FieldLOD[] fieldLOD;
	} 
	
	[Serializable]
	public class FieldLOD
	{
		public int plantsReduction=1;
		public float distance=10f;
	} 
	
	private static Fields _instance = null;
	
	/// <summary>
	/// Finds the scene's Fields on first use and caches it; returns null when none exists.
	/// </summary>
	public static Fields GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(Fields)) as Fields;
		}
		return _instance;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void GameStarted()
	{
		LoadBales();
		Init();
	}
	
	public void OnEnable()
	{
		EventsManager.OnGameStarted += GameStarted;
	}
	
	public void OnDisable()
	{
		EventsManager.OnGameStarted -= GameStarted;
	}
	
	/// <summary>
	/// Restarts the autosave loop, stopping it by name first so only one runs.
	/// </summary>
	public void Init() {
		StopCoroutine("SaveData");
		StartCoroutine("SaveData");
		StopCoroutine("UpdateLOD");
	}
	
	/// <summary>
	/// Stops autosave, then clears each non-null field's coroutines, seeded plants and active tool
	/// colliders.
	/// </summary>
	public void Clear()
	{
		StopCoroutine("SaveData");
		foreach (Field field in fields)
		{
			if (field != null)
			{
				field.Clear();
				field.activeColliders = new List<ToolCollider>();
			}
		}
	}

	IEnumerator UpdateLOD()
	{
		while(true)
		{
			yield return new WaitForSeconds(1f);
			RefreshFields();
		}
	}
	
	/// <summary>
	/// For each unlocked field, mirrors its renderer visibility: visible fields get an LOD update,
	/// and hidden ones have their plants hidden and lastLODIndex reset to -1. Locked fields are
	/// left alone.
	/// </summary>
	public void RefreshFields()
	{
		for(int i = 0; i < fields.Length;i++)
		{
			SortField();
			if(fields[i].IsUnlocked)
			{
				if(fields[i]._render.isVisible)
				{
					fields[i].fieldVisible = true;
					UpdateFieldLOD(fields[i]);
				}else
				{
					fields[i].fieldVisible = false;
					Plants.GetInstance().Hide(fields[i]);
					fields[i].lastLODIndex = -1;
				}	
			}
		}
	}

	/// <summary>
	/// Picks the LOD table for the current graphics quality and returns its distances in order. As
	/// a side effect it stores the table's length in fieldLODLength, which Field compares culling
	/// bands against. The quality index must lie within qualitySettingsLOD.
	/// </summary>
	public float[] GetLODDistances()
	{
		levelOfQuality = GameSettings.GetInstance().GetGraphicsQuality();
		fieldLODLength = qualitySettingsLOD[levelOfQuality].fieldLOD.Length;
		float[] distances = new float[qualitySettingsLOD[levelOfQuality].fieldLOD.Length];
		for(int i = 0; i < qualitySettingsLOD[levelOfQuality].fieldLOD.Length;i++)
		{
			distances[i] = qualitySettingsLOD[levelOfQuality].fieldLOD[i].distance;
		}
		return distances;
	}
	
	public void SortField()
	{
	}
	
	public void UpdateFieldLOD(Field field, bool forceUpdate = false)
	{
	}
	
	/// <summary>
	/// Measures from the player's active vehicle, or from the world origin when there is none.
	/// Fields 10000 units or more away are never chosen, so the result can be null, and ties keep
	/// the earlier field.
	/// </summary>
	public Field GetNearestField()
	{
		Vector3 mposition = Vector3.zero;
		if(Player.GetInstance().activeVehicle != null)
			mposition = Player.GetInstance().activeVehicle.transform.position;
		float min = 10000;
		Field res = null;
		foreach (Field field in fields)
		{

			float dist = Vector3.Distance(field.transform.position, mposition);
			if(dist < min)
			{
				min = dist;
				res = field;
			}
		}
		
		return res;
	}
	
	/// <summary>
	/// Exceptions are caught inside the loop and reported, so one failed save does not end
	/// autosaving; IO errors get their own label.
	/// </summary>
	IEnumerator SaveData()
	{
		while(true)
		{
			yield return new WaitForSeconds(120f);
			try{
				SaveFields();

			}catch(IOException IOEx)
			{
				ErrorEventsManager.GetInstance().GameException("IO field save error", IOEx.Message , IOEx.StackTrace);
			}catch(Exception ex){
				ErrorEventsManager.GetInstance().GameException("General field save error", ex.Message , ex.StackTrace);

			}
		}
	}
	
	/// <summary>
	/// If Save throws, needUpdate stays set and the remaining fields wait for the next round.
	/// needTextureUpdate stays set while SaveTexure returns null, so that save is retried.
	/// </summary>
	public void SaveFields()
	{
		SaveBales();
		foreach(Field field in fields)
		{
			if (field.needUpdate)
			{
				Save(field);
				field.needUpdate = false;
			}
			if (field.needTextureUpdate)
			{
				field.needTextureUpdate = field.SaveTexure() == null;
			}
		}
	}
	
	public void SaveBales()
	{
		if(GameController.getInstance() != null)
		{
			string fileName = Application.persistentDataPath + "/field_bales"+GameController.getInstance().currentSlot+".mg";
			MGFile.Save(bales,fileName);
		}
	}

	public List<Bale.BaleData> bales = new List<Bale.BaleData>();

	/// <summary>
	/// Replaces bales with the saved list for the current slot and spawns one object per entry:
	/// baleType 0 uses baleObject and any other value uses grassBaleObject. Each object gets its
	/// saved pose and data and falls under physics. An error is reported and leaves any bales
	/// already spawned in place.
	/// </summary>
	public void LoadBales()
	{
		if(GameController.getInstance() != null)
		{
			string fileName = Application.persistentDataPath + "/field_bales"+GameController.getInstance().currentSlot+".mg";
			
			if(MGFile.Exists(fileName))
			{
				try{
					bales = MGFile.Load<List<Bale.BaleData>>(fileName);

					GameObject b;
					foreach (Bale.BaleData baleData in bales)
					{
						if (baleData.baleType == 0)
						{
							b = GameObject.Instantiate(Plants.GetInstance().baleObject);
						}else {
							b = GameObject.Instantiate(Plants.GetInstance().grassBaleObject);
						}
						
						b.transform.position = baleData.getPosition();
						b.transform.rotation = baleData.getRotation();
						b.GetComponent<Bale>().data = baleData;
						b.GetComponent<Rigidbody>().isKinematic = false;
						b.GetComponent<Rigidbody>().useGravity = true;
					}
				}catch(Exception ex) {
					ErrorEventsManager.GetInstance().GameException("Load fields general error", ex.Message , ex.StackTrace);

				}finally {
					
				}
			}
		}
	}
	
	/// <summary>
	/// Copies each plant's state into a PlantData array in data order. The file name must match the
	/// one Load builds, because Load maps entries back by position.
	/// </summary>
	public void Save(Field field) {
		string fileName = Application.persistentDataPath + "/field_ " + field.index + "_" + GameController.getInstance().currentSlot + ".mg";
		int size = field.data.Length;
		Field.PlantData[] pData = new Field.PlantData[size];
		Field.PlantData d;
		PlantObject plant = null;
		for (int i = 0; i < size; i++)
		{
			plant = field.data[i];
			d = new Field.PlantData();
			d.index = plant.index;
			d.isFertilized = plant.isFertilized;
			d.plantStage = plant.plantStage;
			d.plantTime = plant.plantTime;
			d.plantType = plant.plantType;
			d.quantity = plant.quantity;
			pData[i] = d;
		}
		
		MGFile.Save(pData, fileName);
	}
	
	/// <summary>
	/// With a save file, entry i restores data[i], so the saved array must be no longer than data,
	/// and plants with a non-zero type are queued in seededPlants for growth. Without a file, every
	/// plant gets the field defaults and time 0. In both cases each render position sits one unit
	/// above the field, with up to 0.1 of random jitter on x and z.
	/// </summary>
	public void Load(Field field)
	{
		if(GameController.getInstance() != null)
		{
			string fileName = Application.persistentDataPath + "/field_ " + field.index + "_" + GameController.getInstance().currentSlot + ".mg";
			if (MGFile.Exists(fileName))
			{
				Field.PlantData[] savedPlants = MGFile.Load<Field.PlantData[]>(fileName);
				if(savedPlants.Length > 0)
				{
					for(int i = 0; i< savedPlants.Length;i++)
					{
						PlantObject it = field.data[i];
						it.renderPosition = new Vector3(it.position.x, field.transform.position.y + 1, it.position.y) + Vector3.left * UnityEngine.Random.Range(-0.1f,0.1f) + Vector3.forward * UnityEngine.Random.Range(-0.1f,0.1f);
						it.plantType = savedPlants[i].plantType;
						it.plantTime = savedPlants[i].plantTime;
						it.plantStage = savedPlants[i].plantStage;
						it.isFertilized = savedPlants[i].isFertilized;
						it.quantity = savedPlants[i].quantity;
						it.currentField = field;
						it.render = null;
						if (it.plantType != 0)
						{
							field.seededPlants.Add(it);
						}
					}
				}
	
			}else {
				int size = field.data.Length;
				PlantObject it;
				for(int i = 0; i< size;i++)
				{
					it = field.data[i];
					it.renderPosition = new Vector3(it.position.x, field.transform.position.y + 1, it.position.y) + Vector3.left * UnityEngine.Random.Range(-0.1f,0.1f) + Vector3.forward * UnityEngine.Random.Range(-0.1f,0.1f);
					it.plantType = field.defaultType;
					it.plantStage = field.defaultStage;
					it.plantTime = 0;
					it.quantity = field.defaultQuantity;
					it.isFertilized = false;
					it.currentField = field;
				}
			}
		}
	}
}
