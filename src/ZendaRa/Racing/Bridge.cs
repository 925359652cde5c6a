/*
 * Builds a hanging rope bridge at start-up. It clones the stubM plank until the span from stubL
 * through stubM to stubR is filled, and chains each clone to the previous plank with its
 * HingeJoint2D. It then hinges the first plank to stubL and the last plank to stubR.
 */
using UnityEngine;
namespace ZendaRa.Racing
{
    public class Bridge : MonoBehaviour
    {
        public Sprite sprite;
        private Transform stubL;
        private Transform stubR;
        private Transform stubM;
        private void Start()
        {
            stubL = transform.Find("stubL");
            stubR = transform.Find("stubR");
            stubM = transform.Find("stubM");
            // The plank width comes from stubM's BoxCollider2D, so stubM needs that collider, a
            // Rigidbody2D and a HingeJoint2D.
            float itemWidth = stubM.GetComponent<BoxCollider2D>().size.x;
            Rigidbody2D preRgd = stubM.GetComponent<Rigidbody2D>();
            GameObject o = stubM.gameObject;
            float length = Vector2.Distance(stubL.position, stubM.position) + Vector2.Distance(stubR.position, stubM.position);
            // For example, 3 units from stubL to stubM, 3 units from stubR to stubM and a width of
            // 1 give 6 planks: stubM plus clones node1 to node5, placed 1 to 5 units to its right
            // in local x.
            int itemNum = Mathf.RoundToInt(length / itemWidth);
            for (int i = 1; i < itemNum; i++)
            {
                o = Instantiate(stubM.gameObject);
                o.transform.SetParent(transform);
                o.name = "node" + i;
                o.transform.localPosition = stubM.localPosition + new Vector3(i * itemWidth, 0, 0);

                HingeJoint2D hj = o.GetComponent<HingeJoint2D>();
                // Each clone hangs from the previous plank at its own left edge, half a width left
                // of its centre.
                hj.connectedBody = preRgd;
                hj.anchor = new Vector2(-itemWidth / 2, 0);
                preRgd = o.GetComponent<Rigidbody2D>();
            }
            // This is done after the loop, so the clones copy stubM's hinge as it was before it
            // was tied to stubL.
            HingeJoint2D leftHj = stubM.GetComponent<HingeJoint2D>();
            leftHj.autoConfigureConnectedAnchor = false;
            leftHj.connectedBody = stubL.GetComponent<Rigidbody2D>();
            leftHj.anchor = new Vector2(-itemWidth / 2, 0);
            leftHj.connectedAnchor = Vector2.zero ;
            // o is the last clone, or stubM itself when itemNum is 0 or 1; in that case stubM
            // carries both end hinges.
            HingeJoint2D rightHj = o.AddComponent<HingeJoint2D>();
            rightHj.autoConfigureConnectedAnchor = false;
            rightHj.connectedBody = stubR.GetComponent<Rigidbody2D>();
            rightHj.anchor = new Vector2(itemWidth / 2, 0);
            rightHj.connectedAnchor = Vector2.zero;
        }
    }
}
