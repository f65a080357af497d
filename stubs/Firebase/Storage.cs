// Stand-in for Firebase Storage: a gs:// address is a file under the folder "cloud" of the data folder.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public class StorageMetadata
    {
        public string Bucket { get; internal set; }
        public string Name { get; internal set; }
        public string Path { get; internal set; }
        public long SizeBytes { get; internal set; }
        public DateTime CreationTimeMillis { get; internal set; }
    }

    public class StorageReference
    {
        readonly string m_bucket;
        readonly string m_path;

        internal StorageReference(string bucket, string path)
        {
            m_bucket = bucket;
            m_path = path;
        }

        string File
        {
            get { return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "cloud", m_bucket, m_path); }
        }

        public StorageReference Child(string pathString)
        {
            return new StorageReference(m_bucket, m_path.Length == 0 ? pathString : m_path + "/" + pathString);
        }

        public Task<StorageMetadata> PutBytesAsync(byte[] bytes)
        {
            // The file is written before the task is returned, so the task is already complete,
            // unlike Firebase, where the upload finishes later.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(File));
            System.IO.File.WriteAllBytes(File, bytes);
            return Task.FromResult(new StorageMetadata { Bucket = m_bucket, Name = System.IO.Path.GetFileName(m_path), Path = m_path, SizeBytes = bytes.Length, CreationTimeMillis = System.IO.File.GetCreationTimeUtc(File) });
        }

        /// <summary> Fails, as the service does, when there is no such file or it is over the size given. </summary>
        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
        {
            if (!System.IO.File.Exists(File) || new FileInfo(File).Length > maxDownloadSizeBytes)
            {
                return Task.FromException<byte[]>(new StorageException("Object does not exist at location: " + m_path));
            }
            return Task.FromResult(System.IO.File.ReadAllBytes(File));
        }

        public Task DeleteAsync()
        {
            if (!System.IO.File.Exists(File))
            {
                return Task.FromException(new StorageException("Object does not exist at location: " + m_path));
            }
            System.IO.File.Delete(File);
            return Task.CompletedTask;
        }
    }

    public class StorageException : Exception
    {
        public StorageException(string message) : base(message)
        {
        }
    }

    public class FirebaseStorage
    {
        static readonly FirebaseStorage s_instance = new FirebaseStorage();

        public static FirebaseStorage DefaultInstance
        {
            get { return s_instance; }
        }

        /// <summary> gs://BUCKET/PATH </summary>
        public StorageReference GetReferenceFromUrl(string fullUrl)
        {
            string[] parts = fullUrl.Substring("gs://".Length).Split(new[] { '/' }, 2);
            return new StorageReference(parts[0], parts.Length > 1 ? parts[1].TrimEnd('/') : "");
        }
    }
}
