/*
 * While the left button is held, casts a ray from the main camera through the cursor up to 100
 * units; a hit on a block tagged "boxes" or "over" selects that block.
 */
using UnityEngine;

public class ray : MonoBehaviour {

    private RaycastHit hit;

	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButton(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100) && hit.collider != null)
        {
            if (hit.collider.tag == "boxes" || hit.collider.tag == "over")//select the child
            {
                hit.collider.gameObject.GetComponent<unchild>().iamselected();
                Debug.Log(hit.collider.name);
            }
        }
    }
}
