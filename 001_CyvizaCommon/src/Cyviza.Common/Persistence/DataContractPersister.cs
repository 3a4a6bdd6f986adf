using System;
using System.IO;
using System.Runtime.Serialization;

namespace Cyviza.Common.Persistence
{
    /// <summary>
    /// Persists one instance of <typeparamref name="T"/> as XML (DataContractSerializer), one file per type
    /// in the Cyviza folder of the common application data folder.
    /// </summary>
    public class DataContractPersister<T> : IPersist<T>
    {
        public DataContractPersister()
        {
            FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cyviza", typeof(T).Name + ".xml");
            Load();
        }

        public string FilePath { get; private set; }

        /// <summary>
        /// The persisted instance; null while nothing is stored.
        /// </summary>
        public T Instance { get; set; }

        public void Load()
        {
            if (!File.Exists(FilePath))
            {
                Instance = default(T);
                return;
            }

            using (var stream = File.OpenRead(FilePath))
            {
                Instance = (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var stream = File.Create(FilePath))
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, Instance);
            }
        }
    }
}
