// A vehicle's camera orbit settings (FarmVehicle.orbitSettings); nothing reads them.
[System.Serializable]
public class CameraOrbitSettings
{
}
