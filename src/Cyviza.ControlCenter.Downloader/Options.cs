/*
 * Declares the command-line switches that Main parses into a shared Options instance. The user
 * name, password and target folder are read later by the download code, and the help flag decides
 * whether usage text is printed before exiting.
 */
using Plossum.CommandLine;

namespace Cyviza.ControlCenter.Downloader
{
    [CommandLineManager()]
    class Options
    {
        /// <summary>
        /// Main also sets this when no arguments are given at all, so a bare start prints the usage
        /// text and exits.
        /// </summary>
        [CommandLineOption(Description = "Zeigt die verfügbaren Optionen an", Name = "?", Aliases = "help")]
        public bool Help { get; set; }

        [CommandLineOption(Description = "Benutzername für den Zugriff auf den Web-Service. Falls nichts angegeben wird, werden die in der Konfigurationsdatei des ControlCenter gespeicherten Zugangsdaten verwendet.", Name = "user", MinOccurs = 1)]
        public string UserName { get; set; }

        [CommandLineOption(Description = "Kennwort für den Zugriff auf den Web-Service", Name = "pass", MinOccurs = 1)]
        public string Password { get; set; }

        [CommandLineOption(Description = "Download der verfügbaren Programme und Lizenzdaten in einen Ordner.", MinOccurs = 1)]
        public string Target { get; set; }
    }
}
