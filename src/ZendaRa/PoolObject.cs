/*
 * Pool bookkeeping component, one per GameObject, hidden from the Add Component menu.
 */
using UnityEngine;

namespace ZendaRa
{
	[DisallowMultipleComponent]
	[AddComponentMenu("")]
	public class PoolObject : MonoBehaviour
	{
		[HideInInspector]
		public string poolName;

		[HideInInspector]
		public bool isPooled;

        public virtual void InitOnce()
        {

        }
	}
}
