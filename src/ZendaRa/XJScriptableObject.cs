using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// Game data asset that ZendaRaData initialises after loading.
    /// </summary>
    public class XJScriptableObject : ScriptableObject
    {
        public virtual void Init()
        {
        }
    }
}
