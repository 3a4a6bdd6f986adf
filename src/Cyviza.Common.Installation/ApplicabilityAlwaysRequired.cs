/*
 * Reports every component as required, with no reason set, by returning a new applicability object
 * on each call.
 */
namespace Cyviza.Common.Installation
{
    public class ApplicabilityAlwaysRequired : IApplicabilityChecker
    {
        public ComponentApplicability GetApplicability()
        {
            return new ComponentApplicability()
            {
                Requirement = ComponentRequirement.Required
            };
        }
    }
}
