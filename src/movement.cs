/*
 * Slides a selected group of blocks in one straight line until a raycast finds a wall or a fallen
 * block, and tells counter when the group has emptied. After unchild selects the group through
 * moveacces, a held drag picks one direction, and each later fixed step moves the group that way.
 * clearing stops the slide and re-probes the four neighbouring sides through checkpath. checkpath
 * reports a lost level when all four sides are blocked and the group still holds blocks.
 */
using UnityEngine;
using UnityEngine.UI;

public class movement : MonoBehaviour
{
    public Text count;
    public counter counter;
    /// <summary>
    /// True while a new direction may still be picked; it goes false once sliding starts, so
    /// further drags are ignored until clearing.
    /// </summary>
    bool move;
    /// <summary>
    /// Gates both sliding and the one-time empty-group report.
    /// </summary>
    bool on;
    bool istravel;
    bool left;
    bool right;
    bool forward;
    bool back;
    /// <summary>
    /// Set false by checkpath when any collider lies within 0.9 units on that side, which blocks
    /// sliding that way.
    /// </summary>
    bool leftfree;
    bool rightfree;
    bool forwardfree;
    bool backfree;
    bool canimove;
    RaycastHit lefthit, righthit, forwardhit, backhit;
    /// <summary>
    /// Sliding stops when a wall or fallen block is closer than this distance.
    /// </summary>
    public float checkdis;
    // Use this for initialization
    void Start()
    {
        counter = GameObject.Find("counter").GetComponent<counter>();
        canimove = false;
        istravel = false;
        clearing();
        // Game time runs fifteen times faster until counter sets it back to 1 on a win.
        Time.timeScale = 15;
    }
    public void moveacces()
    {
        canimove = true;
    }

    
    void FixedUpdate()
    {
        count.text = transform.childCount.ToString();
        // Destroy may only take effect at the end of the frame, after more fixed steps; on is
        // cleared here so that the emptied group is counted once.
        if (transform.childCount==0 && on)
        {
            on = false;
            counter.callme();
            Destroy(gameObject);
        }
        if (canimove == true)
        {
            if (Input.GetMouseButton(0))
            {
                if (move == true)
                {
                    float mouseX = Input.GetAxis("Mouse X") * Mathf.Deg2Rad;
                    float mouseY = Input.GetAxis("Mouse Y") * Mathf.Deg2Rad;
                    // A direction is taken only when exactly one axis is zero, so a diagonal or a
                    // motionless drag sets nothing. For example, Mouse X 0.2 with Mouse Y 0 sets
                    // right only.
                    if (mouseX == 0 || mouseY == 0)
                    {
                        if (mouseX > 0)
                        {
                            right = true;
                            istravel = true;
                        }
                        if (mouseX < 0)
                        {
                            left = true;
                            istravel = true;
                        }

                        if (mouseY > 0)
                        {
                            forward = true;
                            istravel = true;
                        }
                        if (mouseY < 0)
                        {
                            back = true;
                            istravel = true;
                        }
                    }
                }
            }
            if (on == true)
            {
                if (canimove == true)
                {
                    if (istravel == true)
                    {
                        // Speed is 0.35 units per second of scaled time, which is 5.25 units per
                        // real second at the timeScale of 15 set in Start.
                        if (leftfree == true && left == true)
{

                            move = false;
                            this.transform.Translate(Vector3.left * 0.35f * Time.deltaTime);
                            // A wall or fallen ("over") block ahead calls clearing, which also
                            // clears canimove, so the group must be selected again before it can
                            // move.
                            Physics.Raycast(transform.position, Vector3.left, out lefthit, checkdis);
                            if (lefthit.collider != null)
                            {
                                if (lefthit.collider.tag == "wall" || lefthit.collider.tag == "over")
                                {
                                    clearing();
                                }

                            }
                        }

                        if (rightfree == true && right == true) {

                            move = false;

                            Physics.Raycast(transform.position, Vector3.right, out righthit,checkdis);
                            if (righthit.collider != null)
                            {
                                if (righthit.collider.tag == "wall" || righthit.collider.tag == "over")
                                {
                                    clearing();
                                }

                            }

                            this.transform.Translate(Vector3.right * 0.35f * Time.deltaTime);
                        }
                        if (forwardfree == true && forward == true) {

                            move = false;
                            Physics.Raycast(transform.position, Vector3.forward, out forwardhit,checkdis);
                            if (forwardhit.collider != null) {
                                if (forwardhit.collider.tag == "wall" || forwardhit.collider.tag == "over")
                                { 
                                    clearing();
                                }

                            }
                            this.transform.Translate(Vector3.forward * 0.35f * Time.deltaTime);

                        }

                        if (backfree == true && back == true) {
                        
                            move = false;

                            Physics.Raycast(transform.position, Vector3.back, out backhit,checkdis);
                            if (backhit.collider != null) { 
                                if (backhit.collider.tag == "wall" || backhit.collider.tag == "over")
                                    {
                                    clearing();
                                }
                            }
                            this.transform.Translate(Vector3.back * 0.35f * Time.deltaTime);
                        }

                        }

                    //when to check if im close with a wall I need to clear the prev direction which is saved

                }
            }
        }
    }

    /// <summary>
    /// Called from Start and whenever a slide reaches an obstacle. It assumes every side is free,
    /// then lets checkpath mark the blocked ones.
    /// </summary>
    public void clearing()//making sure all are closed
    {
        left = right = forward = back = istravel = canimove = false;
        move = on = leftfree = rightfree = forwardfree = backfree = true;
        checkpath();
    }

    public void checkpath()
    {

        // Any collider counts as blocking here, whatever its tag.
        Physics.Raycast(transform.position, Vector3.forward, out forwardhit, 0.9f);
        Physics.Raycast(transform.position, Vector3.back, out backhit, 0.9f);
        Physics.Raycast(transform.position, Vector3.left, out lefthit, 0.9f);
        Physics.Raycast(transform.position, Vector3.right, out righthit, 0.9f);
        if (forwardhit.collider != null)
        {
            Debug.Log(this.gameObject.name + forwardhit.collider.name);
            forwardfree = false;
        }
        if (backhit.collider != null)
        {
            backfree = false;
        }
        if (lefthit.collider != null)
        {
            Debug.Log(this.gameObject.name + lefthit.collider.name);
            leftfree = false;
        }
        if (righthit.collider != null)
        {
            Debug.Log(this.gameObject.name + righthit.collider.name);
            rightfree = false;
        }

        // Blocked on all four sides while still holding blocks, the group can never empty, so the
        // level is reported as failed.
        if (leftfree == false && rightfree == false && backfree == false && forwardfree == false)
        {
            if(this.transform.childCount != 0)
            {
                counter.lvlover();
                Debug.Log(this.gameObject.name);
            }
        }
    }
}
