/*
 * Abstracts running an installer file through install, remove and repair operations, with Started,
 * ProgressChanged, Finished and Failed events. MsiProductInstaller and ExeSetupInstaller are
 * registered against it per prerequisite item.
 */
using Cyviza.Common.ProgressReporting; 

namespace Cyviza.Common.Installation
{
    public interface IProductInstaller
    {
        string InstallerPath { get; set; }

        void Install();

        void Remove();

        void Repair();

        bool CanReportProgress { get; }

        event FailedEventHandler Failed;

        event FinishedEventHandler Finished;

        event MsiProgressChangedEventHandler ProgressChanged;

        event StartedEventHandler Started;
    }
}
