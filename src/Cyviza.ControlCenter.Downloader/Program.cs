/*
 * Downloads program installers, hardlock licence files and CodeMeter cloud licences from the
 * update web service into a target folder. Main configures NLog first and then parses the switches
 * into the shared _options. Only after that does it build the Autofac container, because the
 * container's update-source configuration takes its credentials from _options. runDownloadJob
 * creates the folder layout, checks the credentials and fetches each kind of item, skipping items
 * that are already current locally. Failures are rethrown with an ExitCode entry in
 * Exception.Data, which Main turns into the process exit code.
 */
using Autofac;
using Cyviza.Common.Authentication;
using Cyviza.Common.Autofac.Modules;
using Cyviza.Common.Extensions;
using Cyviza.Common.Installation;
using Cyviza.Common.Installation.Autofac.Modules;
using Cyviza.Common.Installation.Configuration;
using Cyviza.Common.Installation.ControlCenterService;
using Cyviza.Common.Installation.Licencing;
using Cyviza.Common.Installation.Licencing.CodeMeter;
using Cyviza.Common.Installation.Licencing.LegacyHardlock;
using Cyviza.Common.Installation.Updating;
using Cyviza.Common.Installation.Updating.WCF;
using Cyviza.Common.ProgressReporting;
using Cyviza.Common.WCF;
using System;
using System.IO;
using System.Reflection;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Layouts;
using Plossum.CommandLine;

namespace Cyviza.ControlCenter.Downloader
{
    /// <summary>
    /// These values become the process exit code: Main passes them to Environment.Exit, and
    /// runDownloadJob attaches them to exceptions under the ExitCode data key.
    /// </summary>
    internal enum ExitCodes
    {
        Ok = 0,
        InvalidParameter = 1,
        ControlCenterConfigFileNotFound = 2,
        ErrorLoadingConfiguration = 3,
        CyvizaProgramRunning = 4,
        MsiInstallationRunning = 5,
        ErrorDuringDownload = 6,
        ErrorConnectingToUpdateSource = 7,
        ErrorUpdatingLicenceData = 8,
        ErrorUpdatingDrivers = 9,
        ErrorUpdatingPrograms = 10,
        OtherError = 11,
        CCServiceNotRunning = 12,
        CannotCreateDownloadFolder = 13,
    }

    class Program
    {
        /// <summary>
        /// Key under which runDownloadJob stores an ExitCodes value in Exception.Data; Main reads
        /// it back and falls back to OtherError when it is absent.
        /// </summary>
        private const string EX_EXITCODE_KEY = "ExitCode";
        /// <summary>
        /// Line width passed to every usage-info formatting call, so the header, options and errors
        /// wrap consistently.
        /// </summary>
        static readonly int _parserWidth = 150;

        private static NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();
        static Options _options;
        static Autofac.IContainer _container;

        /// <summary>
        /// Builds the logging setup in code. Messages of level Info and above go to the console as
        /// bare text without exception details. Messages of level Debug and above go to a file in
        /// the temp folder, with time, level, logger and full exception text. That file is deleted
        /// at startup, so it only ever holds the current run.
        /// </summary>
        static void buildLogger()
        {
            // create configuration
            LoggingConfiguration config = new LoggingConfiguration();
            // add console target 
            var consoleTarget = new ConsoleTarget();
            consoleTarget.Layout = Layout.FromString("${message:withException=false}");
            config.AddTarget("consoleTarget", consoleTarget);
            // add rule so loglevels info and above will be logged 
            var consoleRule = new LoggingRule("*", LogLevel.Info, consoleTarget);
            config.LoggingRules.Add(consoleRule);

            // add file target 
            var fileTarget = new FileTarget();
            fileTarget.FileName = Path.Combine(Path.GetTempPath(), "ControlCenterConsoleLog.txt");
            fileTarget.DeleteOldFileOnStartup = true;
            fileTarget.Layout = Layout.FromString("${time}|${level:uppercase=true}|${logger}|${message:withException=false}|${exception:format=tostring}");
            config.AddTarget("file", fileTarget);

            // add rule so loglevels debug and above will be logged 
            var fileRule = new LoggingRule("*", LogLevel.Debug, fileTarget);
            config.LoggingRules.Add(fileRule);

            // Activate config
            LogManager.Configuration = config;
        }

        /// <summary>
        /// Scans the three assemblies for Autofac modules and then registers a single
        /// UpdateSourceConfiguration instance. That instance points at the web service and carries
        /// the credentials from _options, so _options must already be parsed.
        /// </summary>
        private static void buildContainer() {
            ContainerBuilder builder = new ContainerBuilder();
            builder.RegisterAssemblyModules(typeof(PersisterRegistrationModule).Assembly,
              typeof(ConfigurationRegistrationModule).Assembly,
              typeof(WcfUpdatingRegistrationModule).Assembly);

            UpdateSourceConfiguration conf = new UpdateSourceConfiguration();
            conf.WebServiceCredential.UserName = _options.UserName;
            conf.WebServiceCredential.Password = _options.Password;
            conf.Source = ItemSource.WebService;
            builder.RegisterInstance(conf).As<UpdateSourceConfiguration>();
            _container = builder.Build();
        }

        /// <summary>
        /// The logger is built before anything else so that the header, usage text and errors
        /// printed below reach both targets.
        /// </summary>
        static void Main(string[] args)
        {
            buildLogger();
            if (Debugging.USE_LOCAL_WCF_DEBUG_SERVER)
            {
                _log.Info("Debugging: Local server active!!!");
            }

            _options = new Options();
            CommandLineParser parser = new CommandLineParser(_options);
            // Fills _options from the process command line; the args array is only used below to
            // detect an empty command line.
            parser.Parse();
            _log.Info(parser.UsageInfo.GetHeaderAsString(_parserWidth));
            if (args.Length == 0)
                _options.Help = true;
            if (_options.Help || parser.HasErrors)
            {
                _log.Info(parser.UsageInfo.GetOptionsAsString(_parserWidth));
                if (parser.HasErrors)
                {
                    _log.Error(parser.UsageInfo.GetErrorsAsString(_parserWidth));
                    _log.Info("Command line: {0}", Environment.CommandLine);
                    Environment.ExitCode = (int)ExitCodes.InvalidParameter;
                }
                // With Help alone, the exit code stays at its current value (0 unless something
                // set it); a parse error has already set InvalidParameter.
                Environment.Exit(Environment.ExitCode); 
            }

            buildContainer();
            try {
                runDownloadJob();
            } catch (Exception ex) {
                _log.Error(ex.Message);
                // Convert.ToInt32 accepts both forms stored under the key: the boxed enum set for
                // folder failures and the boxed int set for download failures. For example, a
                // failed credential check ends the process with 6.
                Environment.Exit(Convert.ToInt32(ex.Data[EX_EXITCODE_KEY] ?? ExitCodes.OtherError));
            }
        }

        /// <summary>
        /// Lays out Target as two subfolders, one for setups and one for licence data, with the
        /// cloud-licence folder nested under the licence-data folder. Creating a folder that
        /// already exists is not an error, so repeated runs reuse the same layout.
        /// </summary>
        private static void runDownloadJob() {
            // setup and test connection
            string setupsTarget = "";
            string licenceDataTarget = "";
            try
            {
                Directory.CreateDirectory(_options.Target);
                setupsTarget = Path.Combine(_options.Target, InstallerConsts.SetupsFolderName);
                Directory.CreateDirectory(setupsTarget);
                licenceDataTarget = Path.Combine(_options.Target, InstallerConsts.LicenceDataFolderName);
                Directory.CreateDirectory(licenceDataTarget);
            }
            catch (Exception ex) {
                ex.Data[EX_EXITCODE_KEY] = ExitCodes.CannotCreateDownloadFolder;
                throw;
            }

            // Resolving the Func of Owned and invoking it yields a provider that owns its
            // dependencies; disposing it at the end of the using block releases them together.
            using (var provider = _container.Resolve<Func<Autofac.Features.OwnedInstances.Owned<IUpdatesProvider>>>()()) {
                try {
                    var cred = _container.Resolve<UpdateSourceConfiguration>().WebServiceCredential;
                    SuccessStateMessage successState = provider.Value.IsValidCredential(cred);
                    // The credential is checked before any download, so wrong credentials fail
                    // fast and, through the catch below, end with ErrorDuringDownload.
                    if (!successState.Successful) throw new Exception($"Fehlerhafte Zugangsdaten (User={cred.UserName}). Valid = {successState.Successful}");

                    _log.Info("Herunterladen der Programme.");
                    foreach (var product in provider.Value.GetProducts()) {
                        var setupFileName = Path.GetFileName(product.InstallerPath);
                        var localSetupFile = Path.Combine(setupsTarget, setupFileName);
                        // A setup is skipped only if the local MSI's product version is at least
                        // the server's. For example, a local 2.1 against a server 2.0 is kept,
                        // while a local 2.0 against 2.1 is fetched again and overwrites the file.
                        if (File.Exists(localSetupFile) && InstallerHelper.GetMsiProductVersion(localSetupFile) >= product.Version) {
                            _log.Info($"Programm {product.CyvizaProductDisplayName} lokal bereits aktuell.");
                        }
                        else {
                            _log.Info($"Lade {product.CyvizaProductDisplayName}...");
                            using (WcfFileTransfer installerDownloader = provider.Value.GetProductDownloader(product.CyvizaProductCode)) {
                                installerDownloader.LocalFile = localSetupFile;
                                installerDownloader.UseTempTransferBuffer = false;
                                installerDownloader.ProgressCallback = downloaderReportProgress;
                                installerDownloader.Receive();
                            }
                        }
                    }
                    _log.Info("Alle neuen Programme heruntergeladen.");

                    _log.Info("Herunterladen der Lizenzdaten.");
                    foreach (var hardlockData in provider.Value.GetHardlockDatas()) {
                        var lizenzdateiName = Path.GetFileName(hardlockData.HardlockSourceFile);
                        var localLizenzdatei = Path.Combine(licenceDataTarget, lizenzdateiName);
                        // A missing local file is always downloaded; an existing one is compared
                        // by its creation stamp below.
                        if (File.Exists(localLizenzdatei)) { 
                            var lokaleLizenzdaten = new ZippedLegacyHardlockDataProvider(localLizenzdatei).GetHardlockData();
                            // The local file is kept unless its creation stamp is older than the
                            // server's, so equal stamps also count as current.
                            if (!lokaleLizenzdaten.HardlockFileCreated.IsOlderThan(hardlockData.HardlockFileCreated)) {
                                // Lokale Lizenzdatei ist aktuell!
                                _log.Info($"Lizenzdatei {lizenzdateiName} ist lokal bereits aktuell.");
                                continue;
                            }
                        }
                        _log.Info($"Lade Lizenzdatei {lizenzdateiName}");
                        using (WcfFileTransfer lizenzdownload = provider.Value.GetHardlockDataDownloader(hardlockData.HardlockNumber)) {
                            lizenzdownload.LocalFile = localLizenzdatei;
                            lizenzdownload.UseTempTransferBuffer = false;
                            lizenzdownload.ProgressCallback = downloaderReportProgress;
                            lizenzdownload.Receive();
                        }
                    }
                    _log.Info("Alle neuen Lizenzdaten heruntergeladen.");

                    _log.Info("Herunterladen der Cloud-Lizenzen.");
                    var cmCloudFolder = Path.Combine(licenceDataTarget, InstallerConsts.CodeMeterCloudSubFolder);
                    _log.Info("Lösche alte Cloud-Lizenzen");
                    // The whole cloud folder is wiped and recreated each run, so a cloud licence
                    // that the service no longer offers does not survive locally.
                    if (Directory.Exists(cmCloudFolder)) Directory.Delete(cmCloudFolder, true);
                    Directory.CreateDirectory(cmCloudFolder);
                    foreach (CmHardlockNumberContainerMapping cloudContainer in provider.Value.GetAvailableCloudContainers())
                    {
                        using (WcfFileTransfer lizenzdownload = provider.Value.GetCmCloudCredentialDownloader(cloudContainer))
                        {
                            _log.Info($"Lade Cloud-Lizenz für {cloudContainer.HardlockNumber.Kundennummer}_{cloudContainer.HardlockNumber.HardlockModulnummer} ({lizenzdownload.RemoteFileName})");
                            // Each container gets its own subfolder named from its Kundennummer
                            // and HardlockModulnummer, keeping the remote file name inside it.
                            lizenzdownload.LocalFile = Path.Combine(cmCloudFolder, $"{cloudContainer.HardlockNumber.Kundennummer}_{cloudContainer.HardlockNumber.HardlockModulnummer}", Path.GetFileName(lizenzdownload.RemoteFileName));
                            lizenzdownload.UseTempTransferBuffer = false;
                            lizenzdownload.ProgressCallback = downloaderReportProgress;
                            lizenzdownload.Receive();
                        }
                    }
                    _log.Info("Alle Cloud-Lizenzen heruntergeladen.");
                } catch (Exception ex) {
                    // Every failure inside the download phase, including the credential check, is
                    // reported under this single code; folder-creation failures were tagged
                    // earlier with their own code.
                    ex.Data[EX_EXITCODE_KEY] = (int)ExitCodes.ErrorDuringDownload;
                    throw;
                }
            }

            _log.Info("Downloads beendet. Der Ordner " + _options.Target + " ist jetzt auf dem aktuellen Stand.");
        }

        /// <summary>
        /// Shared progress callback for all transfers. Moving the cursor to column 0 overwrites the
        /// same console line on each report. When the console is redirected, setting the cursor
        /// throws IOException, and each report falls back to a separate line.
        /// </summary>
        private static void downloaderReportProgress(ProgressEventArgs progress) {
            try {
                Console.CursorLeft = 0;
                Console.Write($"{progress.PercentComplete:##}% heruntergeladen.");
            } catch (IOException) {
                Console.WriteLine($"{progress.PercentComplete:##}% heruntergeladen.");
            }
            // Rounding makes a value such as 99.6 count as finished, ending the progress line so
            // the next log message starts on a fresh line.
            if (Math.Round(progress.PercentComplete,0) == 100) {
                Console.WriteLine();
            }
        }
    }
}
