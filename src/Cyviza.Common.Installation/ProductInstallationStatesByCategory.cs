/*
 * Holds the result of one product survey as eight lists: three source lists (locally cached
 * packages, installed products, products offered remotely) and five lists the loader derives from
 * them. The loader fills the internal fields directly, and callers read them through the public
 * sequence properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Cyviza.Common.Installation
{
    [DataContract]
    public class ProductInstallationStatesByCategory
    {
        /// <summary>
        /// Every list starts empty, so a category with no products reads as an empty sequence
        /// rather than null; data-contract deserialization fills the fields from the stored data
        /// instead of running this constructor.
        /// </summary>
        public ProductInstallationStatesByCategory()
        {
            _Cached = new List<CyvizaMsiProductInfo>();
            _Installed = new List<CyvizaMsiProductInfo>();
            _Remote = new List<CyvizaMsiProductInfo>();
            _CachedNotInstalled = new List<CyvizaMsiProductInfo>();
            _RemoteNotInstalled = new List<CyvizaMsiProductInfo>();
            _CachedUpToDate = new List<CyvizaMsiProductInfo>();
            _RemoteUpdates = new List<CyvizaMsiProductInfo>();
            _RemoteCriticalUpdates = new List<CyvizaMsiProductInfo>();
        }

        [DataMember] internal List<CyvizaMsiProductInfo> _Cached;
        [DataMember] internal List<CyvizaMsiProductInfo> _Installed;
        [DataMember] internal List<CyvizaMsiProductInfo> _Remote;
        [DataMember] internal List<CyvizaMsiProductInfo> _CachedNotInstalled;
        [DataMember] internal List<CyvizaMsiProductInfo> _RemoteNotInstalled;
        [DataMember] internal List<CyvizaMsiProductInfo> _CachedUpToDate;
        [DataMember] internal List<CyvizaMsiProductInfo> _RemoteUpdates;
        [DataMember] internal List<CyvizaMsiProductInfo> _RemoteCriticalUpdates;

        /// <summary>
        /// Each property exposes its backing list typed as a sequence; the list itself is handed
        /// out, so it reflects any later change to the field.
        /// </summary>
        public IEnumerable<CyvizaMsiProductInfo> Cached => _Cached.AsEnumerable();
        public IEnumerable<CyvizaMsiProductInfo> Installed => _Installed.AsEnumerable();
        public IEnumerable<CyvizaMsiProductInfo> Remote => _Remote.AsEnumerable();

        public IEnumerable<CyvizaMsiProductInfo> CachedNotInstalled => _CachedNotInstalled.AsEnumerable();
        public IEnumerable<CyvizaMsiProductInfo> RemoteNotInstalled => _RemoteNotInstalled.AsEnumerable();

        public IEnumerable<CyvizaMsiProductInfo> CachedUpToDate => _CachedUpToDate.AsEnumerable();
        public IEnumerable<CyvizaMsiProductInfo> RemoteUpdates => _RemoteUpdates.AsEnumerable();
        public IEnumerable<CyvizaMsiProductInfo> RemoteCriticalUpdates => _RemoteCriticalUpdates.AsEnumerable();
    }
}
