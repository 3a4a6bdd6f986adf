/*
 * Names product collections. Cached and Installed act as keys for ICyvizaMsiProductInfosProvider
 * registrations.
 */
namespace Cyviza.Common.Installation
{
    public enum ProductCollectionType
    {
        Known,
        Cached,
        Remote,
        Installed
    }
}
