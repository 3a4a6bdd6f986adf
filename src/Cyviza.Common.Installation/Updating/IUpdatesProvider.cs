/*
 * Service contract for an update source that also supports reloading through IReloadable. A client
 * connects and can check or replace credentials. It then lists products, hardlock data,
 * prerequisites, cloud containers or workshop participants. Each Get...Downloader returns a
 * WcfFileTransfer for one chosen item. Callers pick these items by code, by hardlock number or by
 * an OtherDownload value.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Cyviza.Common.WCF;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Prerequisites;
using Cyviza.Common.Authentication;
using Cyviza.Common.Installation.ControlCenterService;
using Cyviza.Common.Installation.Events;

namespace Cyviza.Common.Installation.Updating
{
   [ServiceContract]
   public interface IUpdatesProvider : IReloadable
   {
      [OperationContract]
      SuccessStateMessage Connect();

      [OperationContract]
      void Disconnect();

      /// <summary>
      /// The attribute sits on the get accessor, so only reading is exposed as a service operation.
      /// </summary>
      Boolean IsConnected { [OperationContract]get; }

      /// <summary>
      /// Both accessors carry OperationContract, so clients of the contract can read and replace
      /// the credential.
      /// </summary>
      ClearTextCredential Credential { [OperationContract]get; [OperationContract]set; }

      [OperationContract]
      SuccessStateMessage IsValidCredential(ClearTextCredential credential);

      Boolean IsServiceInMaintenanceMode { [OperationContract] get; }

      [OperationContract]
      IEnumerable<CyvizaMsiProductInfo> GetProducts();
      
      [OperationContract]
      WcfFileTransfer GetProductDownloader(CyvizaProductCode productCode);

		[OperationContract]
		IEnumerable<HardlockData> GetHardlockDatas();

		/// <summary>
		/// Listing returns full HardlockData, but the downloader is chosen by HardlockNumber alone.
		/// </summary>
		[OperationContract]
      WcfFileTransfer GetHardlockDataDownloader(HardlockNumber hardlockNumber);

      [OperationContract]
      IEnumerable<PrerequisiteInfo> GetPrerequisiteInfos();

      [OperationContract]
      WcfFileTransfer GetPrerequisiteDownloader(PrerequisiteItem prequisite);

      /// <summary>
      /// Takes an OtherDownload value to choose which file to fetch.
      /// </summary>
      [OperationContract]
      WcfFileTransfer GetOtherDownloader(OtherDownload otherDownload);

      [OperationContract]
      IEnumerable<Cyviza.Common.Installation.Licencing.CodeMeter.CmHardlockNumberContainerMapping> GetAvailableCloudContainers();

      [OperationContract]
      WcfFileTransfer GetCmCloudCredentialDownloader(Cyviza.Common.Installation.Licencing.CodeMeter.CmHardlockNumberContainerMapping cloudHardlockNumberContainerMapping);

      [OperationContract]
      IEnumerable<WorkshopParticipant> GetPendingWorkshopParticipants();

      [OperationContract]
      Boolean AreAnyWorkshopsScheduled();

   }
}
