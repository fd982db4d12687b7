namespace UIProtocolServer.UIPApplication
{
    using System.Collections.Generic;
    using System.IO;
    using Ionic.Zip;
    using System.Security.Cryptography;

    /// <summary>
    /// Class that represents UIPApplication package, that allows extractingo of different extensions of syntax files distributed in package
    /// </summary>
    public class UIPApplication
    {
        /// <summary>
        /// Null for an application created with the parameterless constructor;
        /// GetConcreteInterfaceDirectories checks for that.
        /// </summary>
        private readonly string _path;
        private string _mediaPath;
        private FileInfo[] _jScriptEventHandlers;
        private FileInfo[] _dotNetEventHandlers;
        private FileInfo[] _concreteInterfaces;
        private FileInfo[] _abstractInterfaces;
        private FileInfo[] _models;
        private FileInfo[] _actions;

        /// <summary>
        /// Creates an empty application that is not backed by a package; its file lists are empty.
        /// </summary>
        public UIPApplication()
        {
            _jScriptEventHandlers = new FileInfo[0];
            _dotNetEventHandlers = new FileInfo[0];
            _concreteInterfaces = new FileInfo[0];
            _abstractInterfaces = new FileInfo[0];
            _models = new FileInfo[0];
            _actions = new FileInfo[0];
        }
        
        /// <summary>
        /// Takes package and creates a hash value upon it to be sure that the same directory is not extracted twiced
        /// extracks application into working directory and discovers all the extensions of syntax description we are interested in
        /// </summary>
        /// <param name="applicationPackage">packg is a file descriptor holding reference to a application package file</param>
        public UIPApplication(FileInfo applicationPackage)
        {
            // The working directory is named after the SHA-256 of the package contents, so
            // identical packages share one extraction. BitConverter gives "0A-1B-..." and removing
            // the dashes leaves "0A1B...", 64 hex characters in all.
            string hash;
            using (FileStream fileIn = File.OpenRead(applicationPackage.FullName))
            {
                SHA256Managed sha = new SHA256Managed();
                byte[] hashValue = sha.ComputeHash(fileIn);
                hash = System.BitConverter.ToString(hashValue).Replace("-", string.Empty);
            }

            // This path is relative to the process's current working directory.
            _path = string.Format("temp/{0}",hash);
            
            // Only the directory's existence is checked. An existing directory is used as it is,
            // without extracting again.
            if (!Directory.Exists(_path))
            {
                ZipFile zip = new ZipFile(applicationPackage.FullName);
                zip.ExtractAll(_path);
            }

            // GetFilesRecursively creates any folder that is missing, so a package without, for
            // example, a handlers folder gets an empty list. Both handler lists scan the same
            // folder. Matching is by suffix, so "uip.xml" does not pick up "uipa.xml" files.
            _jScriptEventHandlers = GetFilesRecursively(_path + "/" + "handlers", "js").ToArray();
            _dotNetEventHandlers = GetFilesRecursively(_path + "/" + "handlers", "dll").ToArray();
            _concreteInterfaces = GetFilesRecursively(_path + "/" + "concrete" + "/" + "interfaces", "uip.xml").ToArray();
            _abstractInterfaces = GetFilesRecursively(_path + "/" + "abstract", "uipa.xml").ToArray();
            _models = GetFilesRecursively(_path + "/" + "concrete" + "/" + "models", "uip.xml").ToArray();
            _actions = GetFilesRecursively(_path + "/" + "concrete" + "/" + "actions", "uip.xml").ToArray();
            // The media folder is not checked or created here.
            _mediaPath = _path + "/" + "media";
        }

        /// <summary>
        /// Specifies full path on local file system where all the media (images, etc...) is stored
        /// </summary>
        public string MediaPath
        {
            get { return _mediaPath; }
            set { _mediaPath = value; }
        }

        /// <summary>
        /// Gets and sets list of JavaScript event handlers found in package
        /// </summary>
        public FileInfo[] JScriptEventHandlers
        {
            get { return _jScriptEventHandlers; }
            set { _jScriptEventHandlers = value; }
        }

        /// <summary>
        /// GAts and sets dot .net assemblies storing .net event handlers
        /// </summary>
        public FileInfo[] DotNetEventHandlers
        {
            get { return _dotNetEventHandlers; }
            set { _dotNetEventHandlers = value; }
        }

        /// <summary>
        /// Get/set all concreate interface descriptors found in this application package
        /// </summary>
        public FileInfo[] ConcreteInterfaces
        {
            get { return _concreteInterfaces; }
            set { _concreteInterfaces = value; }
        }

        /// <summary>
        /// Get and set all abstract interface desriptors found in this application packages
        /// </summary>
        public FileInfo[] AbstractInterfaces
        {
            get { return _abstractInterfaces; }
            set { _abstractInterfaces = value; }
        }

        /// <summary>
        /// Get and set all model descriptors found in this application package
        /// </summary>
        public FileInfo[] Models
        {
            get { return _models; }
            set { _models = value; }
        }

        /// <summary>
        /// Get and set all action descriptors found in this application package
        /// </summary>
        public FileInfo[] Actions
        {
            get { return _actions; }
            set { _actions = value; }
        }

        /// <summary>
        /// Recursively collects all directories holding concrete interfaces of this application
        /// </summary>
        /// <returns>returns list of concrete interface directories; none for an application that is not backed by a package</returns>
        public List<DirectoryInfo> GetConcreteInterfaceDirectories()
        {
            // An application not backed by a package has no directories on disk to report.
            if (_path == null) return new List<DirectoryInfo>();
            return GetConcreteInterfaceDirectoriesRecursively(_path + "/" + "concrete" + "/" + "interfaces");
        }

        /// <summary>
        /// Recursively extracts directories representing concrete interfaces
        /// </summary>
        /// <param name="path">path is a reference to a local file system path that has to be explore recuresivily</param>
        /// <returns>returns a list of directory descrpitors found under the given path, including the path itself</returns>
        public List<DirectoryInfo> GetConcreteInterfaceDirectoriesRecursively(string path)
        {
            List<DirectoryInfo> dirList = new List<DirectoryInfo>();
            // The start directory comes first, then each subdirectory depth-first. CreateDirectory
            // makes the path if it does not exist.
            dirList.Add(new DirectoryInfo(path));

            foreach (DirectoryInfo dir in Directory.CreateDirectory(path).GetDirectories())
            {
                // Any directory whose name begins with .svn is skipped together with its whole
                // subtree.
                if (!dir.Name.StartsWith(".svn"))
                {
                    dirList.AddRange(GetConcreteInterfaceDirectoriesRecursively(dir.FullName));
                }
            }

            return dirList;
        }
        
        /// <summary>
        /// Recursively collects files with the given extension, skipping .svn directories
        /// </summary>
        /// <param name="path">directory to search in</param>
        /// <param name="extension">ending the file names have to match</param>
        /// <returns>returns list of files with provided extension located in the given directory</returns>
        public static List<FileInfo> GetFilesRecursively(string path, string extension)
        {
            List<FileInfo> fileList = new List<FileInfo>();

            // Files from subdirectories come before the files of this directory.
            foreach (DirectoryInfo dir in Directory.CreateDirectory(path).GetDirectories())
            {
                if (!dir.Name.StartsWith(".svn"))
                {
                    fileList.AddRange(GetFilesRecursively(dir.FullName, extension));
                }
            }

            foreach (FileInfo file in Directory.CreateDirectory(path).GetFiles())
            {
                // This is a plain case-sensitive suffix test with no dot required, so "dll" also
                // matches a name like "xdll".
                if (file.Name.EndsWith(extension))
                {
                    fileList.Add(file);
                }
            }

            return fileList;
        }
    }
}
