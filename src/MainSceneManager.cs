using UnityEngine;
using ZendaRa;

/// <summary>
/// 主场景：打开主界面，切换载具预览（本物体的子物体）
/// </summary>
public class MainSceneManager : MonoBehaviour
{
    public static MainSceneManager Instance;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Singleton<ContextManager>.Instance.Push(new HomeSceneContext());
    }

    /// <summary>
    /// Shows only the preview of the chosen vehicle.
    /// </summary>
    public void ChangeVehicle(int index)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == index);
        }
    }
}
