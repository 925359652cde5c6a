using System.Collections.Generic;
using UnityEngine;

namespace ZendaRa
{
    /// <summary>
    /// The view stack: Push pauses the top view and shows the new one; Pop exits the top view and
    /// resumes the one below.
    /// </summary>
    public class ContextManager : Singleton<ContextManager>
    {
        private Stack<BaseContext> contextStack = new Stack<BaseContext>();
        private Dictionary<string, BaseView> viewDictionary = new Dictionary<string, BaseView>();

        public void Push(BaseContext nextContext)
        {
            if (contextStack.Count != 0)
            {
                BaseContext curContext = contextStack.Peek();
                GetView(curContext)?.OnPause(curContext);
            }
            contextStack.Push(nextContext);
            BaseView nextView = GetView(nextContext);
            if (nextView == null)
            {
                nextView = LoadView(nextContext);
            }
            nextView.OnEnter(nextContext);
        }

        public void Pop()
        {
            if (contextStack.Count != 0)
            {
                BaseContext curContext = contextStack.Pop();
                GetView(curContext)?.OnExit(curContext);
            }
            if (contextStack.Count != 0)
            {
                BaseContext lastContext = contextStack.Peek();
                GetView(lastContext)?.OnResume(lastContext);
            }
        }

        /// <summary>
        /// Empties the stack, as when the scene and its views go.
        /// </summary>
        public void Clear()
        {
            contextStack.Clear();
        }

        private BaseView GetView(BaseContext context)
        {
            BaseView view;
            viewDictionary.TryGetValue(context.ViewType.Path, out view);
            return view == null ? null : view;
        }

        /// <summary>
        /// Loads the view under the scene's canvas, the first time or after it was destroyed.
        /// </summary>
        private BaseView LoadView(BaseContext context)
        {
            GameObject canvas = GameObject.Find("Canvas");
            if (canvas == null)
            {
                canvas = new GameObject("Canvas");
            }
            GameObject prefab = Resources.Load<GameObject>(context.ViewType.Path);
            BaseView view = Object.Instantiate(prefab, canvas.transform).GetComponent<BaseView>();
            viewDictionary[context.ViewType.Path] = view;
            view.InitOnce(context);
            return view;
        }
    }
}
