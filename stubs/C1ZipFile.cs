// Working replacement for the vendor's zip component, handing the work to System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
    public class C1ZipFile
    {
        public C1ZipEntryCollection Entries { get; private set; }

        /// <summary>Creates an empty zip file at path, replacing one that is there.</summary>
        public void Create(string path)
        {
            File.Delete(path);
            using (ZipFile.Open(path, ZipArchiveMode.Create)) { }
            Entries = new C1ZipEntryCollection(path);
        }
    }

    public class C1ZipEntryCollection
    {
        private readonly string path;

        internal C1ZipEntryCollection(string path)
        {
            this.path = path;
        }

        /// <summary>Adds every file under folder, named by its path from the folder's parent.</summary>
        public void AddFolder(string folder)
        {
            var root = Path.GetDirectoryName(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar));
            var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Update))
                foreach (var file in files)
                    zip.CreateEntryFromFile(file, Path.GetFullPath(file).Substring(root.Length + 1).Replace('\\', '/'));
        }
    }
}
