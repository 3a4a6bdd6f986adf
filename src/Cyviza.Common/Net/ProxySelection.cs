/*
 * Proxy choice: none, the system's configured proxy, or a custom one.
 */
namespace Cyviza.Common.Net
{
    public enum ProxySelection
    {
        NoProxy,
        SystemProxy,
        CustomProxy
    }
}
