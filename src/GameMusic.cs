/*
 * Starts the sibling AudioSource playing once, when the object wakes.
 */
using UnityEngine;

public class GameMusic : MonoBehaviour
{
    private AudioSource audioSource;
    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.Play();
    }
}
