namespace Cyviza.Common.Installation.Prerequisites
{
    public static class PrerequisiteUpgradeCodes
    {
        /// <summary> The MSI upgrade code of the Basiskomponenten (as in <see cref="ProductConstsDictionary"/>). </summary>
        public const string Basiskomponenten = "{d8ef64b9-2d9a-4432-8000-a3b5dbce3b3d}";

        /// <summary>
        /// Kept in braced form, like the "B" format InstallerHelper uses for upgrade codes.
        /// </summary>
        public const string AccessDatabaseEngine2010x64 = "{90140000-00D1-0409-1000-0000000FF1CE}";
    }
}
