/*
 * Defines the duplex WCF contract through which a client drives the installation service. The
 * client reaches it over a session and, through the callback contract, receives progress reports.
 * The operations cover configuration, licence and hardlock data, product and prerequisite
 * downloads and installs, update sources, cloud containers and workshops. The result-bearing
 * operations return plain values or message types such as SuccessStateMessage and ActionResult.
 * One-way operations give the caller no reply, so a failure inside them cannot reach the client.
 * Changing any signature changes the wire contract, so both client and service must be rebuilt
 * together.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Security;


namespace Cyviza.Common.Installation.ControlCenterService
{
   #region ControlCenterService Contract

   /// <summary>
   /// SessionMode.Required makes WCF refuse bindings without session support. CallbackContract lets
   /// the service call ReportProgress back on the client channel that opened the session.
   /// </summary>
   [ServiceContract(
      CallbackContract = typeof(IControlCenterServiceCallback),
      SessionMode = SessionMode.Required)]
   public interface IControlCenterService
   {
      #region Config

      /// <summary>
      /// Two-way, so the SuccessStateMessage tells the caller whether the reload worked.
      /// </summary>
      [OperationContract]
      SuccessStateMessage ReloadAll();

      #endregion

      #region General

      [OperationContract]
      bool IsFirstStart();

      /// <summary>
      /// One-way operations return to the caller as soon as the message is sent. The client gets no
      /// completion signal and no fault. WCF only allows the flag on void operations, so giving
      /// this a return value means removing IsOneWay.
      /// </summary>
      [OperationContract(IsOneWay = true)]
      void CreateRequiredDirectories();

      [OperationContract]
      Cyviza.Common.Installation.Configuration.SystemMaintenanceConfiguration GetConfiguration();

      [OperationContract(IsOneWay = true)]
      void ApplySelectedWebServiceProtocol();


      [OperationContract(IsOneWay = true)]
      void LogConfig();

      #region Licences

      [OperationContract(IsOneWay = true)]
      void UpdateLicenceFilesSeenBefore();

      #endregion

      [OperationContract(IsOneWay = true)]
      void SynchronizeAllUpdateStates();

      [OperationContract(IsOneWay = true)]
      void UpdateLastUpdateCheckTime();

      /// <summary>
      /// The caller picks the product by CyvizaProductCode and may get several licence infos back.
      /// </summary>
      [OperationContract]
      IEnumerable<Cyviza.Common.Installation.Licencing.ProductLicenceInfo> GetLicenceInfosForInstalledProduct(CyvizaProductCode productCode);

      #endregion

      #region Client-Server Communication
      /// <summary>
      /// Connect takes a StringMessage and reports the outcome as a SuccessStateMessage. Disconnect
      /// takes a plain String and returns nothing.
      /// </summary>
      [OperationContract]
      SuccessStateMessage Connect(StringMessage client);

      [OperationContract]
      void Disconnect(String client);

      /// <summary>
      /// Although these return void, they are two-way. The caller blocks until the service answers,
      /// and a broken channel shows up as an exception on the client.
      /// </summary>
      [OperationContract]
      void Ping();

      [OperationContract]
      void CountToTen();

      #endregion

      #region Self

      [OperationContract]
      Version GetInstalledSelfVersion();

      [OperationContract]
      Version GetAvailableSelfVersion();

      [OperationContract]
      void UpdateSelf();

      #endregion

      #region Self Programs/Downloads

      [OperationContract]
      IEnumerable<CyvizaMsiProductInfo> GetAvailableProducts();

      [OperationContract]
      IEnumerable<CyvizaMsiProductInfo> GetAvailableProductUpdates();

      [OperationContract]
      bool IsEligibleProgramUpdateAvailable();

      /// <summary>
      /// Downloads report their outcome as an ActionResult, while InstallProduct and RemoveProduct
      /// below return nothing.
      /// </summary>
      [OperationContract]
      ActionResult DownloadProduct(CyvizaProductCode product);

      [OperationContract]
      void InstallProduct(CyvizaProductCode product);

      [OperationContract]
      void RemoveProduct(CyvizaProductCode product);

      [OperationContract]
      bool IsMsiInstallationInProgress();

      #endregion

      #region Self Hardlock Data Update

      [OperationContract]
      IEnumerable<Cyviza.Common.Installation.Licencing.HardlockData> GetAvailableHardlockDatas();

      [OperationContract]
      IEnumerable<Cyviza.Common.Installation.Licencing.HardlockData> GetInstalledHardlockDatas();

      [OperationContract]
      IEnumerable<Cyviza.Common.Installation.Licencing.HardlockData> GetAvailableHardlockDataUpdates();

      /// <summary>
      /// Hardlock data travels as a whole HardlockData object, not just its number.
      /// </summary>
      [OperationContract]
      ActionResult DownloadHardlockData(Cyviza.Common.Installation.Licencing.HardlockData hardlockData);

      [OperationContract]
      void ActivateLicence(Cyviza.Common.Installation.Licencing.ProductLicenceInfo productLicenceInfo);

      [OperationContract]
      void ActivateAllLicences(Cyviza.Common.Installation.Licencing.HardlockData hardlockData);

      [OperationContract]
      bool IsLicenceUpdateAvailable();

      [OperationContract]
      Cyviza.Common.Installation.Updating.LicenceEligibility GetLicenceEligibility(CyvizaMsiProductInfo productInfo);

      [OperationContract]
      void UpdateAllLicences(Cyviza.Common.Installation.Licencing.HardlockData hardlockData);

      [OperationContract]
      Cyviza.Common.Installation.Licencing.ProductLicenceInfo GetActiveLicence(CyvizaProductCode productCode);

      [OperationContract]
      Cyviza.Common.Installation.Licencing.LicenceState GetCurrentLicenceState(CyvizaProductCode productCode);

      [OperationContract]
      void MoveLicenceDataToArchive(Cyviza.Common.Installation.Licencing.HardlockData hardlockData);

      #endregion

      #region Self Prerequisites

      [OperationContract]
      IEnumerable<Cyviza.Common.Installation.Prerequisites.PrerequisiteInfo> GetAvailablePrerequisites();

      [OperationContract]
      IEnumerable<Cyviza.Common.Installation.Prerequisites.PrerequisiteInfo> GetAvailablePrerequisiteUpdates();

      [OperationContract]
      ActionResult DownloadPrerequisite(Cyviza.Common.Installation.Prerequisites.PrerequisiteItem prerequisiteItem);

      /// <summary>
      /// Unlike DownloadPrerequisite, this takes a PrerequisiteItemMessage wrapper and answers with
      /// a SuccessStateMessage.
      /// </summary>
      [OperationContract]
      SuccessStateMessage InstallPrerequisite(PrerequisiteItemMessage prerequisiteItem);

      [OperationContract]
      bool IsRequiredPrerequisiteMissing();

      [OperationContract]
      bool IsPrerequisiteUpdateAvailable();

      [OperationContract]
      ComponentApplicability GetPrerequisiteApplicability(Cyviza.Common.Installation.Prerequisites.PrerequisiteItem prerequisiteItem);

      [OperationContract]
      System.Version GetInstalledPrerequisiteVersion(Cyviza.Common.Installation.Prerequisites.PrerequisiteItem prerequisiteItem);

      /// <summary>
      /// One-way so a cancel request is sent without waiting for any reply.
      /// </summary>
      [OperationContract(IsOneWay = true)]
      void CancelCurrentFileTransfer();

      [OperationContract]
      bool IsOffice2010ScenarioPossible();

      #endregion

      #region program info

      [OperationContract]
      bool IsAnyCyvizaProgramRunning();

      [OperationContract]
      Boolean IsProgramRunning(CyvizaProductCode productCode);

      #endregion

      #region Webservice Update Source

      /// <summary>
      /// The credential passes as a ClearTextCredential, so the binding's transport settings decide
      /// how it is protected.
      /// </summary>
      [OperationContract]
      void TestAndSetWebserviceUpdateSource(Cyviza.Common.Authentication.ClearTextCredential credential);

      #endregion

      #region Fileshare Update Source

      [OperationContract]
      void TestAndSetSharedFolderUpdateSource(string sharedFolderURL);

      /// <summary>
      /// The two arguments travel together. Callers must pass the target root even when
      /// replicateToFolder is false.
      /// </summary>
      [OperationContract]
      void SetReplicationOptions(bool replicateToFolder, string replicateTargetRoot);

      #endregion

      [OperationContract]
      void TestAndSetDisabledUpdateSource();

      /// <summary>
      /// The getter is two-way while the setter below is one-way, so a Get right after a Set has no
      /// reply confirming that the Set was applied.
      /// </summary>
      [OperationContract]
      Int32 GetScheduledUpdateCheckInterval();

      /// <summary>
      /// The parameter name gives the unit as days.
      /// </summary>
      [OperationContract(IsOneWay = true)]
      void SetScheduledUpdateCheckInterval(Int32 intervalInDays);

      [OperationContract]
      SystemInstallationState GetSystemInstallationState();

      [OperationContract]
      void TerminateUpdateChecker();

      [OperationContract]
      void RestartSelf();

      [OperationContract]
      string DownloadPriceList();

      [OperationContract]
      bool CanDownloadPriceList();

      #region advanced config

      [OperationContract]
      SuccessStateMessage IsValidCredential(Cyviza.Common.Authentication.ClearTextCredential credential);

      [OperationContract]
      void SetSkipDesktopLink(Boolean skipDesktopLink);

      /// <summary>
      /// The cloud operations below all identify a container by a CmHardlockNumberContainerMapping.
      /// The exception is RemoveCmCloudCredentials, which takes a StringMessage.
      /// </summary>
      [OperationContract]
      IEnumerable<Cyviza.Common.Installation.Licencing.CodeMeter.CmHardlockNumberContainerMapping> GetAvailableCloudContainers();
      [OperationContract]
      void DownloadCloudCredentials(Cyviza.Common.Installation.Licencing.CodeMeter.CmHardlockNumberContainerMapping cloudHardlockNumberContainerMapping);
      [OperationContract]
      SuccessStateMessage InstallCloudCredentials(Cyviza.Common.Installation.Licencing.CodeMeter.CmHardlockNumberContainerMapping cloudHardlockNumberContainerMapping);
      [OperationContract]
      CmCloudContainerStatusMessage GetCmCloudContainerStatus(Cyviza.Common.Installation.Licencing.CodeMeter.CmHardlockNumberContainerMapping cloudHardlockNumberContainerMapping);
      [OperationContract]
      SuccessStateMessage RemoveCmCloudCredentials(StringMessage uniqueSerial);

      [OperationContract]
      bool IsRebootRequired();

      #endregion

      #region workshops

      [OperationContract]
      IEnumerable<Cyviza.Common.Installation.Events.WorkshopParticipant> GetPendingWorkshopParticipants();

      [OperationContract]
      bool AreAnyWorkshopsScheduled();
      #endregion

		/// <summary>
		/// This getter and setter exchange the same value as a string, using the names as they
		/// stand.
		/// </summary>
		[OperationContract]
      string Get_HLS_IPADDR();

		[OperationContract]
      void Set_HLS_IPADDR(String value);
	}

   /// <summary>
   /// The client implements this interface. Its single operation is one-way, so the service does
   /// not wait for the client while reporting progress.
   /// </summary>
   public interface IControlCenterServiceCallback
   {
      [OperationContract(IsOneWay = true)]
      void ReportProgress(Cyviza.Common.ProgressReporting.ProgressEventArgs progress);
   }

   #endregion
}
