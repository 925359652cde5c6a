/*
 * Declares an enum with no named values; its default is zero.
 */
namespace ZendaRa
{
    public enum ZendaRaObjectType
    {
    }
}
