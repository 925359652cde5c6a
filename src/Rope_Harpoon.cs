/*
 * Builds a physics rope at startup from three prepared children: a head, a middle link used as a
 * template, and a tail. Init clones the template ropePosNum times, keeps the tail last, and lays
 * every child out in a vertical line ropeSpacing apart. It then gives every sprite spriteResource
 * and chains hinge and spring joints whose break force is ropeStrength. Finally it moves the root
 * and head to the body the head's FixedJoint2D is connected to, and moves the tail to its own
 * fixed body.
 */
using UnityEngine;

/// <summary>
/// 绳索鱼叉
/// </summary>
public class Rope_Harpoon : MonoBehaviour
{
    public float ropeSpacing;
    public float ropeStrength;
    public SpriteRenderer parentSpr;
    public SpriteRenderer[] sprs;
    public Sprite spriteResource;
    public SpringJoint2D[] springJoint2Ds;
    FixedJoint2D[] fixedJoint2Ds;
    public HingeJoint2D[] hingeJoint2Ds;
    public int ropePosNum;

    public void Init()
    {

        // Child order is the contract here: index 0 is the head, 1 the link template, 2 the tail.
        Transform springHead = transform.GetChild(0);
        Transform middle = transform.GetChild(1);
        Transform springLast = transform.GetChild(2);

        if (middle != null)
        {
            for (var i = 0; i < ropePosNum; ++i)
            {
                GameObject link = Instantiate<GameObject>(middle.gameObject);
                link.transform.SetParent(this.transform);
            }
            // Each clone is parented after the tail, so the tail is moved back to the end of the
            // chain.
            springLast.SetAsLastSibling();
        }
        #region 设置绳索
        int lengthIndex = 0;
        sprs = GetComponentsInChildren<SpriteRenderer>();
        springJoint2Ds = GetComponentsInChildren<SpringJoint2D>();
        fixedJoint2Ds = GetComponentsInChildren<FixedJoint2D>();
        hingeJoint2Ds = GetComponentsInChildren<HingeJoint2D>();
        foreach (Transform child in transform)
        {
            // For example, with ropeSpacing 0.5 the children sit at local y 0, -0.5, -1.0 and so
            // on, in sibling order.
            child.localPosition = new Vector3(0, -ropeSpacing * lengthIndex++, 0);
        }

        foreach (SpriteRenderer s in sprs)
        {
            s.sprite = spriteResource;
        }
        for (int i=0;i< hingeJoint2Ds.Length;++i)
        {
            hingeJoint2Ds[i].breakForce = ropeStrength;
            if (i > 0)
            {
                // The hinge at array index i connects to child i; index 0 keeps the connected body
                // it already had.
                hingeJoint2Ds[i].connectedBody = transform.GetChild(i).GetComponent<Rigidbody2D>();
            }
            hingeJoint2Ds[i].autoConfigureConnectedAnchor = false;
            hingeJoint2Ds[i].anchor = new Vector2(0, 0);
            // The connected anchor sits one spacing below the connected body's origin, which
            // matches the vertical layout above.
            hingeJoint2Ds[i].connectedAnchor = new Vector2(0, -ropeSpacing);
        }
        for(int i = 0; i < springJoint2Ds.Length; ++i)
        {
            springJoint2Ds[i].breakForce = ropeStrength;
            // Each spring links to the child at the same index, with a rest distance of one
            // ropeSpacing.
            springJoint2Ds[i].connectedBody = transform.GetChild(i).GetComponent<Rigidbody2D>();
            springJoint2Ds[i].anchor = new Vector2(0, 0);
            springJoint2Ds[i].connectedAnchor = new Vector2(0, 0);
            springJoint2Ds[i].distance = ropeSpacing;
        }
        
        Transform first = transform.GetChild(0);
        // The whole rope is shifted so that its head starts at the body the head is fixed to.
        transform.position = first.GetComponent<FixedJoint2D>().connectedBody.transform.position;
        first.position = transform.position;
        Transform last = transform.GetChild(transform.childCount - 1);
        last.position = last.GetComponent<FixedJoint2D>().connectedBody.transform.position;

        #endregion
    }

    void Start ()
    {
        Init();
    }
}
