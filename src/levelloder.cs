using UnityEngine;
using UnityEngine.SceneManagement;


public class levelloder : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Opens the build index stored under "level", or index 1 when unset, so index 0 is never
        // reopened.
        SceneManager.LoadScene(PlayerPrefs.GetInt("level", 1));
        AdManager.Instance.ShowBannerBtAd();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
