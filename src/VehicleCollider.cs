using UnityEngine;
using FarmEquipment;

public class VehicleCollider : MonoBehaviour
{
    void Start ()
    {
    
    }
    void Update ()
    {
    
    }
}
