/*
 * Bundles a timestamped survey of all products and offers it both by category and per product
 * code.
 */
using System;
using System.Collections.Generic;
using NLog;
using System.Runtime.Serialization;

namespace Cyviza.Common.Installation
{
    /// <summary> The complete information about all Cyviza-products includig their installation states. </summary>
    [DataContract]
    public class SystemInstallationState
    {
        [DataMember]
        public DateTime CreationTime { get; set; }

        [DataMember]
        public ProductInstallationStatesByCategory ByCategory { get; internal set; }

        [DataMember]
        internal Dictionary<CyvizaProductCode, ProductState> ProductStates { get; set; }

        /// <summary>
        /// Looks the code up in the dictionary; the loader adds an entry for every enum value, and
        /// a code that is absent throws KeyNotFoundException.
        /// </summary>
        public ProductState ByProduct(CyvizaProductCode productCode)
        {
            return ProductStates[productCode];
        }

        private readonly Logger _log = LogManager.GetCurrentClassLogger();
    }
}
