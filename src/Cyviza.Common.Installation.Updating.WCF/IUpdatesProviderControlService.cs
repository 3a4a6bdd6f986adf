/*
 * Declares the session-bound operations of the remote control service: opening and closing a
 * session, getting and setting its credential, reading the maintenance flag, checking another
 * credential, and listing products, hardlock data, prerequisites, cloud containers and workshop
 * information.
 */
using Cyviza.Common.Authentication;
using Cyviza.Common.Installation.ControlCenterService;
using Cyviza.Common.Installation.Events;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Licencing.CodeMeter;
using Cyviza.Common.Installation.Prerequisites;
using System.Collections.Generic;
using System.ServiceModel;

namespace Cyviza.Common.Installation.Updating.WCF
{
    /// <summary>
    /// SessionMode.Required makes WCF reject bindings that cannot carry a session, so all calls on
    /// one channel share one session.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IUpdatesProviderControlService
    {
        [OperationContract]
        SuccessStateMessage Connect();

        [OperationContract]
        void Disconnect();

        bool IsServiceInMaintenanceMode
        {
            [OperationContract]
            get;
        }

        /// <summary>
        /// WCF exposes each marked accessor as a separate operation, so reading or setting the
        /// credential is a remote call on the session.
        /// </summary>
        ClearTextCredential Credential
        {
            [OperationContract]
            get;
            [OperationContract]
            set;
        }

        [OperationContract]
        IEnumerable<CyvizaMsiProductInfo> GetProducts();

        [OperationContract]
        IEnumerable<HardlockData> GetHardlockDatas();

        [OperationContract]
        IEnumerable<PrerequisiteInfo> GetPrerequisiteInfos();

        [OperationContract]
        bool IsLicenceWithAPIAvailable(LicenceProtectionInterface licenceProtectionInterface);

        [OperationContract]
        IEnumerable<CmHardlockNumberContainerMapping> GetAvailableCloudContainers();

        /// <summary>
        /// Takes the credential as an argument rather than through the Credential property, so a
        /// credential can be checked without replacing the session's own.
        /// </summary>
        [OperationContract]
        SuccessStateMessage IsValidCredential(ClearTextCredential credential);

        [OperationContract]
        IEnumerable<WorkshopParticipant> GetPendingWorkshopParticipants();

        [OperationContract]
        bool AreAnyWorkshopsScheduled();
    }
}
