/*
 * Three results; SUCCESS, being first, is zero and so the default value.
 */
namespace ZendaRa
{
    /// <summary>
    /// 框架加载结果
    /// </summary>
    public enum LoadEvenetType
    {
        SUCCESS,
        NETWORK_TIMEOUT,
        SERVER_ERROR,
    }
}
