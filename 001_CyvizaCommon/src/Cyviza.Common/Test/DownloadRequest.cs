using System.ServiceModel;

namespace Cyviza.Common.Test
{
    [MessageContract]
    public class DownloadRequest
    {
        [MessageBodyMember]
        public string FileName { get; set; }
    }
}
