/*
 * An empty WCF message contract, with no headers and no body members.
 */
using System.ServiceModel;

namespace Cyviza.Common.Test
{
    [MessageContract]
    public class RemoteFileInfo
    {
    }
}
