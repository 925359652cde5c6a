/*
 * Unity component whose per-frame Update callback contains no statements.
 */
using UnityEngine;
using ZendaRa;

namespace ZendaRa
{
    public class IapTest : MonoBehaviour
    {
        void Update()
        {
        }
    }
}
