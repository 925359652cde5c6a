/*
 * Plays the "OnGround" tone whenever a 2D collision with this object begins.
 */
using UnityEngine;

public class OnGround : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D collision)
    {
        ZendaRa.AudioManager.Instance.PlayTone("OnGround");
    }
}
