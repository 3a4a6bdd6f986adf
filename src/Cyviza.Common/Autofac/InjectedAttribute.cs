/*
 * Marker attribute with no data, placeable on classes, properties and fields.
 */
using System;

namespace Cyviza.Common.Autofac
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectedAttribute : Attribute
    {
        public InjectedAttribute() { }
    }
}
