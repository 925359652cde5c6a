/*
 * Makes a device home in on a part tagged mainPart. While the part is inside this trigger, the
 * device moves toward it at 10 units per second and carries the trigger along; when the part
 * leaves, the device drifts back to its start position. Once the device is within 1 unit, it
 * latches onto the part and follows it exactly from then on.
 */
using UnityEngine;

namespace ZendaRa.Racing
{
    public class ListenRange : TK2DRootObject
    {
        public Transform device;

        private Transform target;
        private bool isFollowing;
        private bool isFinish;
        private Vector3 orgPos;

        private void Start()
        {
            orgPos = device.position;
        }
        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (isFinish)
            {
                return;
            }
            if (collider.tag == "mainPart")
            {
                target = collider.transform;
                isFollowing = true;
            }
        }


        private void OnTriggerExit2D(Collider2D collider)
        {
            if (isFinish)
            {
                return;
            }
            if (collider.tag == "mainPart")
            {
                isFollowing = false;
            }
        }
        private void Update()
        {
            if (isFollowing)
            {
                device.position = Vector3.MoveTowards(device.position, target.transform.position, Time.deltaTime * 10);
                transform.position = device.position;
                // For example, starting 5 units away at 10 units per second, the device gets
                // within 1 unit after about 0.4 s. isFinish then also blocks any further enter or
                // exit handling.
                if ((device.transform.position - target.position).magnitude <= 1)
                {
                    isFinish = true;
                    isFollowing = false;
                }
            }
            else if (!isFinish)
            {
                device.position = Vector3.MoveTowards(device.position, orgPos, Time.deltaTime * 10);
            }
            if (isFinish && target!=null && device !=null)
            {
                device.position = target.position;
                 transform.position = device.position;
            }
        }
    }
}
