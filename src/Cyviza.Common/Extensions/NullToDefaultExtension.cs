using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Cyviza.Common.Extensions
{
    public static class NullToDefaultExtension
    {

        /// <summary>
        /// Iterates over all public writable properties of an object and it's nested childs and fills null
        /// values with defaults. If a "DefaultValueAttribute" is found, it's used; otherwise the parameterless
        /// constructor of the type is called and assigned (an empty string for a string).
        /// </summary>
        public static void NullToDefaultRecursive(this object obj)
        {
            // Precondition: obj is not null and its object graph has no reference cycles, since
            // every non-null property value is walked again.
            var props = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(pi => pi.CanWrite);

            foreach (var prop in props)
            {
                // NOTE: Basically not interested in indexed properties, even if
                // someone has the silly idea to make them writeable.
                if (prop.GetIndexParameters().Length == 0)
                {
                    var value = prop.GetValue(obj, null);

                    if (value != null)
                    {
                        value.NullToDefaultRecursive();
                    }
                    else
                    {
                        var attribs = prop.GetCustomAttributes(typeof(DefaultValueAttribute), true);

                        if (attribs.Length == 0)
                        {
                            // Value types are never null here, so they are never replaced.
                            // Interfaces, abstract types and types without a public parameterless
                            // constructor make CreateInstance throw.
                            var defValue = prop.PropertyType == typeof(string) ? string.Empty : Activator.CreateInstance(prop.PropertyType);
                            prop.SetValue(obj, defValue, null);
                        }
                        else
                        {
                            var attrib = attribs[0] as DefaultValueAttribute;

                            // The attribute's value is assigned as is. It must fit the property's
                            // type, or SetValue throws.
                            prop.SetValue(obj, attrib.Value, null);
                        }

                        // Read back because the assigned default may itself be null, in which case
                        // nothing further is walked.
                        value = prop.GetValue(obj, null);

                        if (value != null)
                        {
                            value.NullToDefaultRecursive();
                        }
                    }
                }

            }
        }
    }
}
