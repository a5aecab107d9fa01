/*
 * Keeps inactive plant renderers and grass transforms as children of this object for reuse. Spawn
 * and SpawnGrass take the last free one or instantiate a new one, and Destroy and DestroyGrass
 * deactivate it and put it back. LoadedScene pre-fills each pool once by creating objects and
 * returning them at once.
 */
using System.Collections.Generic;
using UnityEngine;

// Reuses plant renderers and grass tufts instead of creating and destroying them.
public class PoolManager : MonoBehaviour
{
	private static PoolManager _instance;

	public Renderer plantPrefab;
	public int plantInitialCapacity = 100;
	public Transform grassPrefab;
	public int grassInitialCapacity = 100;

	private List<Renderer> freePlants = new List<Renderer>();
	private List<Transform> freeGrass = new List<Transform>();
	private bool filled;

	public static PoolManager GetInstance()
	{
		// Before Awake has run, the instance is looked up as the scene object named PoolManager.
		if (_instance == null) {
			GameObject go = GameObject.Find("PoolManager");
			if (go != null) {
				_instance = go.GetComponent<PoolManager>();
			}
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	// Creates the initial pools once a game has loaded.
	public void LoadedScene()
	{
		if (filled) return;
		filled = true;
		if (plantPrefab != null) {
			// Counting from the free count tops the pool up rather than adding a full batch: with
			// 30 plants free and a capacity of 100, 70 are made.
			for (int i = freePlants.Count; i < plantInitialCapacity; i++) {
				Destroy(NewPlant());
			}
		}
		for (int i = freeGrass.Count; i < grassInitialCapacity; i++) {
			DestroyGrass(NewGrass());
		}
	}

	// A plant renderer at the position, or null when there is no plant prefab.
	public Renderer Spawn(Vector3 position, Quaternion rotation)
	{
		Renderer r;
		if (freePlants.Count > 0) {
			r = freePlants[freePlants.Count - 1];
			freePlants.RemoveAt(freePlants.Count - 1);
		} else if (plantPrefab != null) {
			r = NewPlant();
		} else {
			return null;
		}
		r.transform.position = position;
		r.transform.rotation = rotation;
		r.gameObject.SetActive(true);
		return r;
	}

	public void Destroy(Renderer r)
	{
		r.gameObject.SetActive(false);
		freePlants.Add(r);
	}

	public Transform SpawnGrass(Vector3 position, Quaternion rotation)
	{
		Transform t;
		if (freeGrass.Count > 0) {
			t = freeGrass[freeGrass.Count - 1];
			freeGrass.RemoveAt(freeGrass.Count - 1);
		} else {
			t = NewGrass();
		}
		t.position = position;
		t.rotation = rotation;
		t.gameObject.SetActive(true);
		return t;
	}

	public void DestroyGrass(Transform t)
	{
		t.gameObject.SetActive(false);
		// The Contains check keeps a tuft returned twice from being listed twice and handed to two
		// callers.
		if (!freeGrass.Contains(t)) freeGrass.Add(t);
	}

	Renderer NewPlant()
	{
		Renderer r = Instantiate(plantPrefab);
		r.transform.SetParent(transform);
		return r;
	}

	Transform NewGrass()
	{
		// Without a grass prefab an empty object named Grass is used, so SpawnGrass never returns
		// null, unlike Spawn.
		Transform t = grassPrefab != null ? Instantiate(grassPrefab) : new GameObject("Grass").transform;
		t.SetParent(transform);
		return t;
	}
}
