/*
 * Gives global access to the sound player: the first instance becomes Instance, Start collects its
 * AudioSources, and blop plays the first one.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    public static SoundManager Instance;

	public AudioSource [] allSounds;

    private void Awake()
    {
        
        if(!Instance)
        {
            
            Instance = this;
        }
    }

    // Use this for initialization
    void Start () {
        allSounds = GetComponents<AudioSource>();

	}

    public void blop()
    {
        allSounds[0].Play();
    }
}
