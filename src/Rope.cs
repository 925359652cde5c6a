/*
 * Lays out a chain of child rigidbodies as a rope. Init, called from Start, spaces the direct
 * children straight down, gives each sprite renderer the same sprite, and wires the hinge and
 * spring joints from child to child with a shared break force. It then moves the rope so the first
 * child sits on the body its FixedJoint2D connects to, snaps the last child onto its own
 * fixed-joint body, and schedules the joints at index 5 for removal.
 */
using UnityEngine;

public class Rope : MonoBehaviour
{
    public int nodeNum;
    /// <summary>
    /// 每段绳子之间的间隔
    /// </summary>
    public float ropeSpacing;
    /// <summary>
    /// 绳子的支撑力度
    /// </summary>
    public float ropeStrength;
    public SpriteRenderer parentSpr;
    public SpriteRenderer[] sprs;
    public Sprite spriteResource;
    /// <summary>
    /// 铰链通过该铰链维持绳子的连结
    /// </summary>
    public SpringJoint2D[] springJoint2Ds;
    private FixedJoint2D[] fixedJoint2Ds;
    /// <summary>
    /// 铰链通过该铰链维持绳子的连结
    /// </summary>
    public HingeJoint2D[] hingeJoint2Ds;
    /// <summary>
    /// 初始化样式。
    /// </summary>
    public void Init()
    {
        //init the renderer
        this.transform.localScale = Vector3.one;
        // The children are placed by index along -Y. For example, ropeSpacing 0.5 puts children 0,
        // 1 and 2 at local y 0, -0.5 and -1.0.
        int lengthIndex = 0;
        // GetComponentsInChildren also returns components on this object itself. The joint arrays
        // are in that search order and are matched to children by the same index below.
        this.sprs = GetComponentsInChildren<SpriteRenderer>();
        this.springJoint2Ds = GetComponentsInChildren<SpringJoint2D>();
        this.fixedJoint2Ds = GetComponentsInChildren<FixedJoint2D>();
        this.hingeJoint2Ds = GetComponentsInChildren<HingeJoint2D>();
        foreach (Transform child in transform)
        {
            child.localPosition = new Vector3(0, -ropeSpacing * lengthIndex++, 0);
        }
        foreach (var spr in sprs)
        {
            spr.sprite = spriteResource;
        }

        //init the hingeJoint.  
        for (int i = 0; i < hingeJoint2Ds.Length; i++)
        {
            hingeJoint2Ds[i].breakForce = ropeStrength;
            // Hinge 0 keeps whatever connected body it already has. Each later hinge i connects to
            // child i, with its connected anchor one ropeSpacing below that body's origin, which
            // matches the layout above.
            if (i > 0)
            {
                hingeJoint2Ds[i].connectedBody = transform.GetChild(i).GetComponent<Rigidbody2D>();
            }
            hingeJoint2Ds[i].autoConfigureConnectedAnchor = false;
            hingeJoint2Ds[i].anchor = new Vector2(0, 0);
            hingeJoint2Ds[i].connectedAnchor = new Vector2(0, -ropeSpacing);
        }
        for (int i = 0; i < springJoint2Ds.Length; i++)
        {
            springJoint2Ds[i].breakForce = ropeStrength;
            // Each spring, including index 0, is connected to child i and held at a distance of
            // ropeSpacing between the two bodies' origins.
            springJoint2Ds[i].connectedBody = transform.GetChild(i).GetComponent<Rigidbody2D>();
            springJoint2Ds[i].anchor = new Vector2(0, 0);
            springJoint2Ds[i].connectedAnchor = new Vector2(0, 0);
            springJoint2Ds[i].distance = ropeSpacing;
        }

        // The first child must have a FixedJoint2D with a connected body, or this throws.
        Transform first = transform.GetChild(0);
        // Moving the root carries all the children with it. The first child is then put exactly at
        // the root, on the anchoring body.
        this.transform.position = first.GetComponent<FixedJoint2D>().connectedBody.transform.position;
        first.position = transform.position;

        // With more than five springs or hinges, the one at index 5 is destroyed after three
        // seconds, removing that link. Shorter ropes keep all their joints.
        if (springJoint2Ds != null && springJoint2Ds.Length > 5)
        {
            Destroy(springJoint2Ds[5], 3);
        }
        if (hingeJoint2Ds != null && hingeJoint2Ds.Length > 5)
        {
            Destroy(hingeJoint2Ds[5], 3);
        }
        // Like the first child, the last child needs a FixedJoint2D with a connected body. It is
        // moved onto that body, so the rope spans from one anchor body to the other.
        Transform endTrans = transform.GetChild(transform.childCount - 1);
        endTrans.position = endTrans.GetComponent<FixedJoint2D>().connectedBody.transform.position;
    }
    void Start()
    {
        Init();
    }

}
