/*
 * Initializes Unity Ads with the given game ID and test flag on Start; showing plays the default
 * placement.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class unityads : MonoBehaviour {

	public string adids;
	public bool test;
	// Use this for initialization
	void Start () {
        Advertisement.Initialize(adids, test);
	}

    public void showing() {
        Advertisement.Show();
    }
}
