/*
 * When a block touches the floor it is tagged "over", detached from its group and a sound plays;
 * selecting a block passes the selection on to its group's movement.
 */
using UnityEngine;

public class unchild : MonoBehaviour {

    public GameObject parents;

	public void Start () {

        // Read only once, so it still points at the original group after the block has been
        // detached.
        parents = transform.parent.gameObject;
	}
	
	public void Update () {
       
    }
    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "floor")
        { 
            gameObject.tag = "over";
            transform.parent = null;
            SoundManager.Instance.blop();
        }
    }

    public void iamselected()
    {
        parents.GetComponent<movement>().moveacces();
    }
}
