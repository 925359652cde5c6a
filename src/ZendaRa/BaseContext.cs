namespace ZendaRa
{
    /// <summary>
    /// The resource path of a view.
    /// </summary>
    public class UIType
    {
        public string Path { get; private set; }

        public UIType(string path)
        {
            Path = path;
        }
    }

    /// <summary>
    /// 界面上下文：入栈时打开对应的界面
    /// </summary>
    public class BaseContext
    {
        public UIType ViewType { get; private set; }

        public BaseContext(UIType viewType)
        {
            ViewType = viewType;
        }
    }
}
