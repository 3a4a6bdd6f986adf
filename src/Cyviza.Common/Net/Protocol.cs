/*
 * Web protocol choice between plain HTTP and HTTPS.
 */
namespace Cyviza.Common.Net
{
    public enum Protocol
    {
        Http,
        Https
    }
}
