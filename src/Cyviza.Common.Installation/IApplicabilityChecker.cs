namespace Cyviza.Common.Installation
{
    /// <summary>
    /// Resolved per PrerequisiteItem through the keyed factory in PrerequisiteRegistrationModule.
    /// </summary>
    public interface IApplicabilityChecker
    {
        /// <summary>
        ///     Liefert die Applicability der zu prüfenden Komponente zurück.
        /// </summary>
        ComponentApplicability GetApplicability();
    }
}
