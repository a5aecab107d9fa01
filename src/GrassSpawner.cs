/*
 * Scatters a pooled set of grass objects in a disc around the player, or around the vehicle they
 * are in. Every half second it moves stray blades back to the edge of a ring around this object.
 * The gameStarted flag separates the first pass, which sizes the array from the pool and spawns
 * instances, from later passes that only move existing ones. Game start and end events build and
 * release the set. Graphics quality 0 moves grass to the origin, and a later change away from 0
 * scatters it again.
 */
using UnityEngine;
using System.Collections;

public class GrassSpawner : MonoBehaviour 
{
	public float offset;
	public CharacterController character;
	public float range = 26f;
	public float destroyBuffer = 2f;
	private int count;
	private int levelOfQuality;
    private bool gameStarted;
	public Transform[] grassArray;
	private Quaternion rotate;
	
	void Awake ()
	{
		offset = character.height / 2;
	}
	
	void OnEnable()
	{
		GameSettings.OnGameSettingsChanged += ChangeRange;
		EventsManager.OnVehicleChange += HandleVehicleEnter;
		EventsManager.OnEnterVehicleAction += HandleVehicleEnter2;
		
		levelOfQuality = GameSettings.GetInstance().GetGraphicsQuality();
		GameController.OnGameStarted += GameStarted;
        GameController.OnGameEnded += GameEnded;
		if (levelOfQuality == 0 && grassArray != null)
		{
			HideGrass();
		}

        // Re-enabling mid-game scatters the existing grass around the current position again.
        if (gameStarted)
        {
            SpawnGrass(false);
        }
    }
	
	void OnDisable()
	{
		GameSettings.OnGameSettingsChanged -= ChangeRange;
		EventsManager.OnVehicleChange -= HandleVehicleEnter;
		EventsManager.OnEnterVehicleAction -= HandleVehicleEnter2;
        GameController.OnGameStarted -= GameStarted;
        GameController.OnGameEnded -= GameEnded;
    }
	
	/// <summary>
	/// Compares the stored quality with the new setting, so grass is hidden or revealed only when
	/// the quality crosses to or from 0.
	/// </summary>
	public void ChangeRange()
	{
		if (levelOfQuality == 0)
		{
			levelOfQuality = GameSettings.GetInstance().GetGraphicsQuality();
			if (levelOfQuality != 0)
			{
				RevealGrass();
			}
		
		}	
		else 
		{
			levelOfQuality = GameSettings.GetInstance().GetGraphicsQuality();
			if (levelOfQuality == 0)
			{
				HideGrass();
			}
		}
	}
	
	void HideGrass()
	{
		// Hiding moves each instance to the world origin instead of deactivating it. GrassUpdate
		// skips quality 0, so the blades stay there.
		for (int i = 0; i < count; ++i)
		{
			if (transform != null && grassArray[i] != null)
			{
				grassArray[i].position = new Vector3(0f, 0f, 0f);
			}
		}
	}

    /// <summary>
    /// Returns every instance to the pool and clears the array, so the next GameStarted finds it
    /// empty and spawns afresh.
    /// </summary>
    void GameEnded()
    {
        for (int i = 0; i < count; ++i)
        {
            if (grassArray[i] != null)
            {
                PoolManager.GetInstance().DestroyGrass(grassArray[i]);
            }
        }
        grassArray = null;
        count = 0;
    }
	
	void RevealGrass()
	{
		SpawnGrass(false);
	}
	
	public void HandleVehicleEnter2(Vehicle vehicle)
	{
		SpawnGrass();
	}
	
	public void HandleVehicleEnter()
	{
		SpawnGrass(false);
	}
	
	public void SpawnGrass(bool init = true)
	{
		// On the first pass after GameStarted, the array is rebuilt at the pool's
		// grassInitialCapacity size.
		if (!gameStarted)
		{
			PrepareArray();
		}
		
		levelOfQuality = GameSettings.GetInstance().GetGraphicsQuality();
		Vector3 playerPosition = new Vector3(0f, 0f, 0f);
		// Grass centres on the vehicle while driving, otherwise on this object's position. The
		// height is zeroed so that only the fixed 1671.054 y offset sets it.
		if (Player.GetInstance().inVehicle)
		{
			playerPosition = Player.GetInstance().currentVehicle.transform.position;
		}
		else
		{
			playerPosition = transform.position;
		}
		
		playerPosition.y = 0f;
		
		Vector2 p = Vector2.zero;
		for (int i = 0; i < count; ++i)
		{
			// Random.insideUnitCircle scaled by range places each blade anywhere within a disc of
			// that radius, up to 26 units with the default.
			p = Random.insideUnitCircle * range;
			if (!gameStarted)
			{
				grassArray[i] = PoolManager.GetInstance().SpawnGrass(playerPosition + new Vector3(p.x, 1671.054f, p.y), Quaternion.Euler( new Vector3(0f, Random.Range(0f,179f), 0f)));
				grassArray[i].rotation = Quaternion.Euler( new Vector3(0f, Random.Range(-90f, 90f), 0f));
			}
			else
			{
				if (transform != null && grassArray[i] != null)
				{
					grassArray[i].position = playerPosition + new Vector3(p.x, 1671.054f, p.y);
					grassArray[i].rotation = Quaternion.Euler( new Vector3(0f, Random.Range(-90f, 90f), 0f));
				}
			}
	
			
		}
		
		if (!gameStarted)
		{
			gameStarted = true;
		}
		
		// Stopping the coroutine first keeps only one GrassUpdate loop running when SpawnGrass is
		// called repeatedly.
		StopCoroutine("GrassUpdate");
		StartCoroutine("GrassUpdate");
	}

    void GameStarted()
    {
        // Clearing the flag makes the following SpawnGrass allocate and spawn new instances. That
        // spawn runs only when the array is null or empty, as it is after GameEnded.
        gameStarted = false;

        if (Player.GetInstance() != null)
        {
            if (grassArray == null || grassArray.Length == 0)
            {
                SpawnGrass(true);
                if (levelOfQuality == 0)
                {
                    HideGrass();
                }
            }
        }
    }

	public void PrepareArray()
	{
		if (PoolManager.GetInstance() != null)
		{
			count = PoolManager.GetInstance().grassInitialCapacity;
			grassArray = new Transform[count];
		}
	}
		
	IEnumerator GrassUpdate()
	{
		while (true)
		{
			if (levelOfQuality != 0 && gameStarted)
			{
				float distance = 0f;
				Vector3 mapPosition = transform.position;
				mapPosition.y = 1671.054f;
				if (grassArray != null)
				{
					for (int i = 0; i < count; ++i)
					{
						if (grassArray[i] != null)
						{
							distance = Vector3.Distance(mapPosition, grassArray[i].transform.position);
							// Both points share the same y, so this is a horizontal distance. With
							// the defaults, grass farther than 28 units (range 26 plus buffer 2)
							// gets moved.
							if (distance > range + destroyBuffer)
							{
								SpawnInCircle(grassArray[i]);
							}
						}
						
					}
				}
			}	
			 
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	/// <summary>
	/// Places the grass within 90 degrees either side of this object's facing, at a distance
	/// between range-5 and range+5 (21 to 31 with the default), then resets its height.
	/// </summary>
	void SpawnInCircle(Transform grass)
	{
		rotate = this.transform.rotation * Quaternion.Euler( new Vector3(0f, Random.Range(-90f, 90f), 0f));
		grass.transform.position = transform.position + rotate * new Vector3(0,0f, Random.Range(range - 5f, range + 5f));
		grass.transform.position = new Vector3(grass.position.x, 1671.054f, grass.position.z);
	}
}
