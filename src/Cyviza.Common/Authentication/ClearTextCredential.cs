/*
 * Carries a user name and password as plain strings, marked for binary serialization,
 * data-contract serialization and sending as WCF message headers.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Cyviza.Common.Authentication
{
    [Serializable()]
    [DataContract(Namespace = "")]
    [MessageContract()]
    public class ClearTextCredential
    {
        /// <summary>
        /// Both values start as empty strings, so a new instance never holds null.
        /// </summary>
        public ClearTextCredential()
        {
            UserName = string.Empty;
            Password = string.Empty;
        }

        [DataMember()]
        [MessageHeader()]
        public string UserName { get; set; }

        [DataMember()]
        [MessageHeader()]
        public string Password { get; set; }
    }
}
