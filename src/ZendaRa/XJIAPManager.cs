using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// 内购管理
    /// </summary>
    public class XJIAPManager : MonoBehaviour
    {
    }
}
