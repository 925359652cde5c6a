using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// The base of the views, called by ContextManager as contexts are pushed and popped. Entering
    /// shows the view and exiting hides it; a paused view, under another one, does not update until
    /// it resumes.
    /// </summary>
    public class BaseView : MonoBehaviour
    {
        public virtual void InitOnce(BaseContext context)
        {
        }

        public virtual void OnEnter(BaseContext context)
        {
            gameObject.SetActive(true);
        }

        public virtual void OnExit(BaseContext context)
        {
            gameObject.SetActive(false);
        }

        public virtual void OnPause(BaseContext context)
        {
            enabled = false;
        }

        public virtual void OnResume(BaseContext context)
        {
            enabled = true;
        }
    }
}
