/*
 * Autofac helpers that register a persister per type on a file, as one shared instance exposed as
 * IPersist<T> and as itself, and that register T as whatever instance that persister currently
 * holds, or as a newly built one when it holds null.
 */
using System;
using Autofac;
using Cyviza.Common.Persistence;

namespace Cyviza.Common.Autofac
{
    public static class AutofacTools
    {
        public static void RegisterPersistingClass<T>(this ContainerBuilder builder) where T : class, new()
        {
            RegisterPersistingClass<T>(builder, () => new T());
        }

        public static void RegisterPersistingClass<T>(this ContainerBuilder builder, Func<T> getNewInstance) where T : class, new()
        {
            builder.Register<T>(c =>
                {
                    T obj = c.Resolve<DataContractPersister<T>>().Instance;

                    // The fallback object is returned but not stored in the persister here, so a
                    // null Instance leads to a new object on each resolution.
                    if (obj == null)
                    {
                        obj = getNewInstance();
                    }

                    return obj;
                }).As<T>();
        }

        /// <summary> Registers the persister of <typeparamref name="T"/> on the file at <paramref name="filePath"/>. </summary>
        public static void RegisterPersister<T>(this ContainerBuilder builder, string filePath)
        {
            builder.Register(c => new DataContractPersister<T>(filePath)).As<IPersist<T>>().AsSelf().SingleInstance();
        }
    }
}
