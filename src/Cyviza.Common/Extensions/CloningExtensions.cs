using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Cyviza.Common.Extensions
{
    public static class CloningExtensions
    {      
        /// <summary>
        /// Uses binary serialization to create a deep clone of the given object.
        /// </summary>
        /// <typeparam name="T">The type of the object. Should be cloneable (i.e. serializable).</typeparam>
        /// <param name="objectToClone">The object to clone.</param>
        /// <returns>A deep clone of the object.</returns>
        public static T DeepClone<T>(this T objectToClone)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Throws if any type in the object graph is not marked serializable.
                formatter.Serialize(stream, objectToClone);
                // Rewind so Deserialize reads from the start of what was just written.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
