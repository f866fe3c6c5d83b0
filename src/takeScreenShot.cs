/*
 * Saves a screenshot named from the product name, the screen size and a counter kept in
 * PlayerPrefs under "number". The configurable key captures at normal size and H at five times the
 * size, and each capture increments the counter so file names do not repeat.
 */
using UnityEngine;

public class takeScreenShot : MonoBehaviour {

    public KeyCode key = KeyCode.G;
    private string resolution;
  void Start () {

    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(key))
        {
            resolution = Screen.width + "X" + Screen.height;
            ScreenCapture.CaptureScreenshot(
                Application.productName + "_ScreenShot-" + resolution + "-" + PlayerPrefs.GetInt("number", 0) + ".png", 1);
            PlayerPrefs.SetInt("number", PlayerPrefs.GetInt("number", 0) + 1);
        }

        if (Input.GetKeyDown(KeyCode.H))
        {
            resolution = Screen.width + "X" + Screen.height;
            ScreenCapture.CaptureScreenshot(Application.productName + "_HIGH_ScreenShot-" + resolution + "-" + PlayerPrefs.GetInt("number",0) +".png", 5);
            PlayerPrefs.SetInt("number", PlayerPrefs.GetInt("number", 0) + 1);
        }
    }

}
