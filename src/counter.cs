using UnityEngine;
using UnityEngine.SceneManagement;

public class counter : MonoBehaviour {
    public int howmany;
    public int present;
    public GameObject lvlcom;
    public GameObject lvlfai;
    public GameObject pop;
    // Use this for initialization
    void Start () {
        pop.SetActive(false);
        lvlcom.SetActive(false);
        lvlfai.SetActive(false);
    }

    /// <summary>
    /// Called once per group that empties; when present reaches howmany the level is won, the next
    /// build index (the last one once the last level is won) is saved as "level" and ads are
    /// requested.
    /// </summary>
    public void callme()
    {
        present = present + 1;
        if(howmany == present)
        {
                lvlcom.SetActive(true);
                pop.SetActive(true);
            // Restores normal speed; movement.Start set timeScale to 15.
            Time.timeScale = 1;
            PlayerPrefs.SetInt("level", Mathf.Min(SceneManager.GetActiveScene().buildIndex + 1, SceneManager.sceneCountInBuildSettings - 1));
            // Every third level (next index 3, 6, 9...) asks for the reward ad directly; other
            // levels go through the timer-gated request.
            if ((SceneManager.GetActiveScene().buildIndex + 1) % 3 == 0)
            {
                AdManager.Instance.ShowBannerBtAd();
                AdManager.Instance.WatchRewardedVideoAd();
            }
            else {
                AdManager.Instance.ShowBannerVideoBtAd();
                AdManager.Instance.ShowBannerBtAd();
            }
            
        }
    }

    public void lvlover()
    {
        lvlfai.SetActive(true);
    }
}
