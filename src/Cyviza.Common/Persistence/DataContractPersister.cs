using System.IO;
using System.Runtime.Serialization;

namespace Cyviza.Common.Persistence
{
    /// <summary>
    /// Persists one instance of <typeparamref name="T"/> as XML (DataContractSerializer) in the file it is given.
    /// </summary>
    public class DataContractPersister<T> : IPersist<T>
    {
        private readonly string _filePath;

        public DataContractPersister(string filePath)
        {
            _filePath = filePath;
            // Loading in the constructor means a missing file leaves Instance at default, and an
            // unreadable file throws from here.
            Load();
        }

        /// <summary>
        /// The persisted instance; null while nothing is stored.
        /// </summary>
        public T Instance { get; set; }

        public void Load()
        {
            if (!File.Exists(_filePath))
            {
                Instance = default(T);
                return;
            }

            using (var stream = File.OpenRead(_filePath))
            {
                Instance = (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }

        public void Save()
        {
            // The full path is resolved first because a bare file name has no directory part to
            // create.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_filePath)));
            using (var stream = File.Create(_filePath))
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, Instance);
            }
        }
    }
}
