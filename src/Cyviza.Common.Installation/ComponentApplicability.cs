/*
 * Pairs a component's requirement level with a free-text reason string describing it.
 */
namespace Cyviza.Common.Installation
{
    public class ComponentApplicability
    {
        public ComponentRequirement Requirement     { get; set; }
        public string               Reason          { get; set; }
    }
}
