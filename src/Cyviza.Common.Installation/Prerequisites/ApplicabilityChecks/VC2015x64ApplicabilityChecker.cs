/*
 * Marks the VC2015 x64 component as required on any 64-bit OS, without looking at licences, and as
 * not applicable on a 32-bit OS.
 */
using System;

namespace Cyviza.Common.Installation.Prerequisites.ApplicabilityChecks
{
    public class VC2015x64ApplicabilityChecker : IApplicabilityChecker
    {
        public ComponentApplicability GetApplicability()
        {
            // The Required result carries no reason text.
            if(Environment.Is64BitOperatingSystem)
                return new ComponentApplicability()
                {
                    Requirement = ComponentRequirement.Required
                };

            return new ComponentApplicability()
            {
                Requirement = ComponentRequirement.NotApplicable,
                Reason      = Properties.Resources.ComponentNotRequiredOn32BitOS
            };
        }
    }
}
