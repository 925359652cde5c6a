/*
 * Creates a colored Image that fills its parent and sits behind the parent's other children; when
 * touchToClose is set, clicking it calls Pop on the ContextManager singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace ZendaRa
{
	public class UIMask : MonoBehaviour,IPointerClickHandler {

		[HideInInspector]
		public bool touchToClose;

		public void OnPointerClick (PointerEventData eventData)
		{
			if(this.touchToClose){
				Singleton<ContextManager>.Instance.Pop();
			}
		}

		public static GameObject Create (Color color,Transform parent,bool touchClose)
		{
			GameObject go = new GameObject();
			UIMask mask = go.AddComponent<UIMask> ();

			mask.touchToClose = touchClose;

			// The Image makes the mask receive pointer clicks as well as drawing the color.
			Image px = go.AddComponent<Image> ();

			go.name = "mask";

			RectTransform rect = go.GetComponent<RectTransform> ();
			rect.SetParent (parent);

			rect.anchorMin = new Vector2 (0f, 0f);
			rect.anchorMax = new Vector2 (1f, 1f);
			// These offsets push every edge one unit past the parent's bounds.
			rect.offsetMax = new Vector2 (1f, 1f);
			rect.offsetMin = new Vector2 (-1f, -1f);

			rect.localPosition = Vector3.zero;
			rect.localScale = Vector3.one;

			rect.GetComponent<Image> ().color = color;

			// As first sibling it draws behind the rest, so those children stay on top.
			rect.SetSiblingIndex (0);

			return go;
		}

	}

}
