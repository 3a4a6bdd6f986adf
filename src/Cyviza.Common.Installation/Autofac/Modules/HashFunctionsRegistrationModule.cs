/*
 * Registers the string and stream overloads of SyncChecksumGenerator.SHA1String as Func<string,
 * string> and Func<Stream, string> services, so consumers can take the checksum function as a
 * dependency.
 */
using System;
using System.IO;

using Autofac;

using Cyviza.Common.IO;

namespace Cyviza.Common.Installation.Autofac.Modules
{
    public class HashFunctionsRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(c => new Func<string, string>(SyncChecksumGenerator.SHA1String));
            builder.Register(c => new Func<Stream, string>(SyncChecksumGenerator.SHA1String));
        }
    }
}
