/*
 * Pairs a query for the available self version with a WcfFileTransfer that fetches it.
 */
using System;
using Cyviza.Common.WCF;
using System.ServiceModel;

namespace Cyviza.Common.Installation.Updating
{
   public interface ISelfUpdateProvider
   {
      [OperationContract]
      Version GetAvailableSelfVersion();

      [OperationContract]
      WcfFileTransfer GetSelfDownloader();
   }
}
