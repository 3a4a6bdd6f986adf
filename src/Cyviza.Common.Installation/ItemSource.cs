namespace Cyviza.Common.Installation
{
    /// <summary>
    ///     Eine Aufzählung der prinzipiell möglichen Quellen für Downlaods von Produkten und Components.
    /// </summary>
    public enum ItemSource
    {
        /// <summary>
        /// Es ist kein gültiger Wert vorhanden.
        /// </summary>
        Disabled,
        
        /// <summary>
        /// Die Produkte und Components liegen im lokalen Cache vor.
        /// </summary>
        Cache,

        /// <summary>
        /// Die Produkte und Components liegen im lokalen Installationsverzeichnis vor.
        /// </summary>
        DefinitionFile,

        /// <summary>
        /// Produkte und Components stammen von cyviza-Webservice.
        /// </summary>
        WebService,

        /// <summary>
        /// Produkte und Components liegen auf Shared Folder.
        /// </summary>
        SharedFolder
    }
}
