/*
 * Keeps a building product's count in the server player's preference store instead of in the
 * object, under a key built from buildingProductName. Reading the amount fetches the stored value
 * and caches it in _amount; when reset is set, the stored value is zeroed on that read. Writing
 * stores the value, then tells the local player which building's capacity changed. The owning
 * building is found once by scanning the network manager's buildings for this exact instance.
 * getSaveData copies the current amount into a BuildingProductSave.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;

[Serializable]
public class BuildingProduct 
{
	protected int _amount;
	public string buildingProductName;
    public FarmProduct farmProduct;
    public bool reset;
    /// <summary>
    /// Position in the network manager's buildings array; -1 until the setter first finds the
    /// owning building, then reused on later writes.
    /// </summary>
    int buildingIndex = -1;

    public BuildingProductSave getSaveData()
    {
        BuildingProductSave d = new BuildingProductSave();
        d.amount = amount;
        return d;
    }
	public int amount{
		get{
			if(buildingProductName != string.Empty){
				// With no GameController the getter skips the store and returns whatever _amount
				// last held.
				if(GameController.getInstance() != null){
					
                    bool has = false;
                    int gotData = -1;

                    // Without a server player instance there is no store to read, so the count
                    // reads as 0 and _amount is left as it was.
                    if (MgNetworkPlayer.GetServerPlayerInstance() == null)
                    {
                        return 0;
                    }

                    MgNetworkPlayer.GetServerPlayerInstance().PrefGetInt( "buiding_product_amount_currentSlot_" + buildingProductName, out gotData, out has );

                    if ( has  )
					{
						_amount = gotData;
                        // With reset on, every read that finds the key writes 0 back, so the
                        // amount always reads 0.
                        if (reset)
                        {
                            MgNetworkPlayer.GetServerPlayerInstance().PrefSetInt("buiding_product_amount_currentSlot_" + buildingProductName, 0);
                            _amount = 0;
                        }
					}else{
						_amount = 0;
					}
				}
			}else{
				_amount=0;
			}
			return _amount;
		}
		set
		{
			if(buildingProductName != string.Empty){
                MgNetworkPlayer.GetServerPlayerInstance().PrefSetInt("buiding_product_amount_currentSlot_" + buildingProductName, value);
                if (buildingIndex == -1)
                {
                    FarmBuilding[] l = NetworkManager.singleton.GetComponent<MgNetworkManager>().buildings;
                    for (int i = 0; i < l.Length; i++)
                    {
                        for (int j = 0; j < l[i].buildingProducts.Count; j++)
                        {
                            // Matching is by reference; if this instance sits in several
                            // buildings, each match is notified and buildingIndex keeps the last
                            // one.
                            if (l[i].buildingProducts[j] == this)
                            {
                                buildingIndex = i;
                                MgNetworkPlayer.GetInstance().BuildingCapacityChanged(i);
                            }
                        }
                    }
                }
                else
                {
                    MgNetworkPlayer.GetInstance().BuildingCapacityChanged(buildingIndex);
                }
			}else{
				throw new System.Exception("Resource name undefined");
			}
		}
	}
	
	
}
