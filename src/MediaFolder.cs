/*
 * Models a directory as a tree of image file paths, video file paths and child folders, filled
 * either by scanning the disk or from XML. The path constructor and the Path setter set the
 * location through Path_NoUpdate and then call Update. Update sorts files by extension against the
 * shared static lists and builds a child for each subdirectory, so one assignment scans the whole
 * subtree. Clone and ImportXML set the location with Path_NoUpdate only and fill the lists
 * themselves, without a rescan. ExportXML and ImportXML use the same nested element layout.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.ObjectModel;


namespace FenteTro
{
    public class MediaFolder : IXMLExportImport
    {
        /// <summary>
        /// Each entry is a lowercase extension with its leading dot, separated by semicolons.
        /// Update compares entries by exact equality with the lowercased FileInfo.Extension, so an
        /// entry without the dot or in capitals never matches.
        /// </summary>
        public const String _default_imageSupport = ".bmp;.gif;.jpg;.jpe;.jpeg;.jfif;.png;.tif;.tiff";
        public const String _default_videoSupport = ".avi;.wmv;.mpeg;.mpg;.mp4;.mov";
        private Uri _uri;
        private System.IO.DirectoryInfo _directory;
        private String _name = "";
        private String _path = "";
        /// <summary>
        /// Update replaces these three collections with new instances, so a reference taken before
        /// a rescan keeps the old contents.
        /// </summary>
        public Collection<String> _imagePaths = new Collection<String>();
        public Collection<String> _videoPaths = new Collection<String>();
        public Collection<MediaFolder> _subFolders = new Collection<MediaFolder>();

        #region Constructor And Cloner
        public MediaFolder() { }
        public MediaFolder(String path) { Path = path; }
        /// <summary>
        /// Deep copy made from memory: Path_NoUpdate sets the location without a rescan, the path
        /// strings are shared as immutable values, and each subfolder is cloned recursively, so
        /// editing the copy's tree leaves this one unchanged.
        /// </summary>
        public MediaFolder Clone()
        {
            MediaFolder newMediaFolder = new MediaFolder();
            newMediaFolder.Path_NoUpdate = Path;
            
            foreach (String s in _imagePaths)
            {
                newMediaFolder._imagePaths.Add(s);
            }
            foreach (String s in _videoPaths)
            {
                newMediaFolder._videoPaths.Add(s);
            }
            foreach (MediaFolder mf in _subFolders)
            {
                newMediaFolder._subFolders.Add(mf.Clone());
            }

            return newMediaFolder;
        }
        #endregion Constructor And Cloner

        #region Update Methods
        public void Update()
        {
            string[] imageArray = _imageSupport.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            string[] videoArray = _videoSupport.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            // The collections are reset before the directory checks, so a folder whose directory
            // is null or no longer exists ends up empty rather than keeping stale entries.
            _imagePaths = new Collection<String>();
            _videoPaths = new Collection<String>();
            _subFolders = new Collection<MediaFolder>();

            if (_directory == null) { return; }
            if (_directory.Exists == false) { return; }

            String extension;
            foreach (System.IO.FileInfo fi in _directory.GetFiles())
            {
                // Each file is tested against every entry of both lists, so an extension present
                // in both lists puts the file in both collections, and an extension listed twice
                // adds the file twice.
                extension = fi.Extension.ToLower();
                foreach (String s in imageArray)
                {
                    if (extension == s)
                    {
                        _imagePaths.Add(fi.FullName);                        
                    }                    
                }
                foreach (String s in videoArray)
                {
                    if (extension == s)
                    {
                        _videoPaths.Add(fi.FullName);                        
                    }                    
                }
            }

            foreach (System.IO.DirectoryInfo di in _directory.GetDirectories())
            {
                try
                {
                    // Each child's constructor runs its own Update, so this recursion walks the
                    // full tree. An exception while building a child, including one from that
                    // child's own scan, drops only that child and logs this folder's path.
                    _subFolders.Add(new MediaFolder(di.FullName));
                }
                catch (Exception e)
                {
                    e.ToString();
                    Console.WriteLine("Path Too Long In This Parent Folder: " + _path);                    
                }
                
            }                   
        }
        #endregion Update Methods

        #region Navigation Methods
        /// <summary>
        /// Depth-first search returning this folder or a descendant whose full path equals
        /// folderPath. Both sides are compared in upper case after FileInfo.FullName resolves
        /// folderPath. Null or empty input returns null.
        /// </summary>
        public MediaFolder Find(String folderPath)
        {
            if (folderPath == null || folderPath == "") { return null; }

            // A subtree is searched only when this folder's path occurs within the query path: for
            // _path C:\PICS, the query c:\pics\trip passes, is not equal, and goes on to the
            // subfolders.
            if (new FileInfo(folderPath).FullName.ToUpper().Contains(_path.ToUpper()) == false) { return null; }
            if (new FileInfo(folderPath).FullName.ToUpper() == _path.ToUpper()) { return this; }

            MediaFolder temp;

            foreach (MediaFolder mf in _subFolders)
            {
                temp = mf.Find(folderPath);
                if (temp != null) return temp;
            }
            return null;
        }
        #endregion Navigation Methods

        #region Export Import
        public override String ToString()
        {
            return ExportXML();
        }
        public String ExportXML()
        {
            String temp = "";
            String output = "<MediaFolder>\r\n";

            temp = _path;
            // Ampersands are written as the marker JMCCODE-AND rather than an escaped entity, and
            // ImportXML turns the marker back into &.
            temp= temp.Replace("&", "JMCCODE-AND");
            output += "<_path>" + temp + "</_path>\r\n";

            output += "<_imagePaths>\r\n";
            foreach (String s in _imagePaths)
            {
                temp = s;
                temp = temp.Replace("&", "JMCCODE-AND");
                output += "<_path>" + temp + "</_path>\r\n";
            }
            output += "</_imagePaths>\r\n";

            output += "<_videoPaths>\r\n";
            foreach (String s in _videoPaths)
            {
                temp = s;
                temp = temp.Replace("&", "JMCCODE-AND");
                output += "<_path>" + temp + "</_path>\r\n";
            }
            output += "</_videoPaths>\r\n";
            
            output += "<_subFolders>\r\n";
            foreach (MediaFolder mediaFolder in _subFolders)
            {
                output += mediaFolder.ExportXML();
            }
            output += "</_subFolders>\r\n";

            output += "</MediaFolder>\r\n";

            return output;
        }
        /// <summary>
        /// Reads exactly the element order ExportXML writes and appends to the current collections,
        /// so it is called on a fresh instance. The stored lists are taken as they are, with no
        /// rescan.
        /// </summary>
        public void ImportXML(XmlTextReader reader)
        {
            String temp = "";
            reader.ReadStartElement("MediaFolder");
            reader.ReadStartElement("_path");
            temp = reader.ReadString();
            temp = temp.Replace("JMCCODE-AND", "&");
            Path_NoUpdate = temp;
            reader.ReadEndElement();

            reader.ReadStartElement("_imagePaths");            
            // Self-closing elements are stepped over here and after each entry, so an empty
            // <_path/> adds nothing to the list.
            while (reader.IsEmptyElement) { reader.Read(); }
            while (reader.IsStartElement("_path"))
            {
                reader.ReadStartElement("_path");
                temp = reader.ReadString();
                temp = temp.Replace("JMCCODE-AND", "&");
                _imagePaths.Add(temp);
                reader.ReadEndElement();
                while (reader.IsEmptyElement) { reader.Read(); }
            }
            reader.ReadEndElement();

            reader.ReadStartElement("_videoPaths");
            while (reader.IsEmptyElement) { reader.Read(); }
            while (reader.IsStartElement("_path"))
            {
                reader.ReadStartElement("_path");
                temp = reader.ReadString();
                temp = temp.Replace("JMCCODE-AND", "&");
                _videoPaths.Add(temp);
                reader.ReadEndElement();
                while (reader.IsEmptyElement) { reader.Read(); }
            }
            reader.ReadEndElement();

            reader.ReadStartElement("_subFolders");
            while (reader.IsEmptyElement) { reader.Read(); }
            while (reader.IsStartElement("MediaFolder"))
            {
                MediaFolder mediaFolder = new MediaFolder();
                mediaFolder.ImportXML(reader);
                _subFolders.Add(mediaFolder);
                while (reader.IsEmptyElement) { reader.Read(); }
            }
            reader.ReadEndElement();

            reader.ReadEndElement();

        }
        #endregion Export Import Methods

        #region Properties
        public String Name { get { return _name; } }
        public String Path
        {
            get { return _path; }
            set
            {
                Path_NoUpdate = value;
                Update();
            }
        }
        public Uri Uri { get { return _uri; } }
        public DirectoryInfo Directory { get { return _directory; } }
        /// <summary>
        /// Write-only: sets _directory, _name, _path and _uri but leaves the file and subfolder
        /// collections as they are.
        /// </summary>
        public String Path_NoUpdate
        {
            set
            {
                try
                {
                    // If DirectoryInfo throws, for example on an empty or over-long path,
                    // _directory keeps its previous value. On a new instance that value is null,
                    // so only the prefixed name is set.
                    _directory = new System.IO.DirectoryInfo(value);
                }
                catch (Exception e)
                {
                    e.ToString();
                    _name = "Total Path Too Long: " + _name;                    
                }

                if (_directory != null)
                {
                    _name = _directory.Name;
                    _path = _directory.FullName;                    
                    
                    _uri = new Uri(_path);

                    // Existence is checked only when the location is set, so the IS MISSING suffix
                    // reflects the disk at that moment.
                    if (_directory.Exists == false)
                    {
                        _name += " IS MISSING";
                    }
                }
            }
        }

        /// <summary>
        /// These lists are static, so every MediaFolder shares them. A change takes effect at each
        /// folder's next Update and leaves lists already built unchanged.
        /// </summary>
        public static String _imageSupport = _default_imageSupport;
        public static String _videoSupport = _default_videoSupport;

        public static void ResetToDefault()
        {
            _imageSupport = _default_imageSupport;
            _videoSupport = _default_videoSupport;
        }

        /// <summary>
        /// A folder holding only subfolders is not empty even when those subfolders are, so
        /// children must be pruned before this test can drop their parent.
        /// </summary>
        public Boolean IsEmpty { get { return (_imagePaths.Count == 0 && _videoPaths.Count == 0 && _subFolders.Count == 0); } }
        #endregion Properties



    }
}
