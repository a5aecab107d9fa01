/*
 * A MonoBehaviour whose Start and Update methods are empty, so it adds no behaviour.
 */
using UnityEngine;
using static FarmEquipment;

public class VehicleCollider : MonoBehaviour
{
    void Start ()
    {
    
    }
    void Update ()
    {
    
    }
}
