namespace Cyviza.Common.Installation
{
    /// <summary>
    ///     Mögliche Abhängigkeiten zwischen einer Basis-Komponente und einer Anforderung
    /// </summary>
    public enum ComponentRequirement : int
    {
        /// <summary>
        ///     Die Anforderung <b>ist</b> für die Komponente <b>erfüllt</b>, oder für die Komponente wird die Anforderung
        ///     installiert
        /// </summary>
        Required,

        /// <summary>
        ///     Die Anforderung <b>ist nicht</b> für die Komponente <b>erfüllt</b> und wird für die Komponente <b>nicht</b>
        ///     installiert
        /// </summary>
        NotRequired,

        /// <summary>
        ///     Die Anforderung ist nicht für die Komponente vorgesehen bzw. nicht bekannt
        /// </summary>
        NotApplicable,
        
        /// <summary>
        ///     Die Anforderung <b>ist</b> für die Komponente <b>erfüllt</b>, wird aber <b>nicht</b>
        ///     für die Komponente installiert
        /// </summary>
        RequiredButUninstallable,

        /// <summary>
        ///     Die Anforderung <b>ist</b> für die Komponente <b>erfüllt</b>, oder für die Komponente wird die Anforderung möglicherweise installiert
        /// </summary>
        Optional
    }
}
