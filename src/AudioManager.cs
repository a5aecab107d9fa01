using UnityEngine;
using UnityEngine.Audio;

// Holds the game's mixer snapshots: outside or inside a vehicle, and the ambient mixer.
public class AudioManager : MonoBehaviour
{
	private static AudioManager _instance;

	public AudioMixerSnapshot outsideVehicleSnapshot;
	public AudioMixerSnapshot insideVehicleSnapshot;
	public AudioMixer ambientMixer;

	public static AudioManager GetInstance()
	{
		if (_instance == null) {
			GameObject go = GameObject.Find("AudioManager");
			if (go != null) {
				_instance = go.GetComponent<AudioManager>();
			}
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}
}
