/*
 * Button handlers for the level UI: next level and restart each request the gated banner-and-video
 * ad and a banner, then load the following or the same scene by build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ui : MonoBehaviour {
    public void nextlevel()
    {
        AdManager.Instance.ShowBannerVideoBtAd();
        AdManager.Instance.ShowBannerBtAd();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
    public void restart()
    {
        AdManager.Instance.ShowBannerVideoBtAd();
        AdManager.Instance.ShowBannerBtAd();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
	// Use this for initialization
	void Start () {
        AdManager.Instance.ShowBannerBtAd();
    }
	
	// Update is called once per frame
	void Update () {
	}
}
