using System;

namespace Cyviza.Common.Installation
{
    /// <summary>
    ///     Enthält den Installationsstatus eines Produktes.
    /// <remarks>Die Werte sind so angeordnet, dass sie zusätzlich bitweise verknüpft werden können.</remarks>
    /// </summary>
    [Flags]
    public enum ProductInstallationState
    {
        /// <summary>
        /// Undefined is zero, so HasFlag(Undefined) is always true; test it with == instead.
        /// </summary>
        Undefined = 0,
        NotInstalled = 1,
        UpToDate = 2,
        RemoteUpdateAvailable = 4,
        InstallShield6PendantInstalled = 8
    }
}
