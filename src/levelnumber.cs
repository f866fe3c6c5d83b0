using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class levelnumber : MonoBehaviour
{
    TextMeshProUGUI level;
    int levelnum;
    // Start is called before the first frame update
    void Start()
    {
        level = GetComponent<TextMeshProUGUI>();
        levelnum = SceneManager.GetActiveScene().buildIndex;
        // The caption is built from the scene's build index, so a scene's build order sets the
        // level number shown.
        level.text = "第 " + levelnum.ToString() + " 关";
        AdManager.Instance.ShowBannerBtAd();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
