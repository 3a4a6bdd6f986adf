/*
 * Registers DataContractPersister for any T as one shared instance per type, exposed as
 * IPersist<T> and as itself.
 */
using Autofac;
using Cyviza.Common.Persistence;

namespace Cyviza.Common.Autofac.Modules
{
    public class PersisterRegistrationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterGeneric(typeof(DataContractPersister<>)).As(typeof(IPersist<>)).AsSelf().SingleInstance();
        }
    }
}
