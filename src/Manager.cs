/*
 * Builds the application's managers at startup, loads each one's saved XML settings from a data
 * folder under the user's Documents folder, and writes all of them back out. It also turns the
 * current navigation node into a gallery view. The constructor creates the managers, derives every
 * file path and then calls SetupConfig, which either seeds a new gallery on first run or imports
 * each config file in a fixed order before saving everything. Each view method clones the gallery
 * or one of its folders, reshapes the copy, and converts it to an ImageFolder through the shared
 * DataTransformer, so the live gallery is never reshaped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Xml;

namespace FenteTro {
    public class Manager {
        /// <summary>
        /// Shared by every view method to turn a reshaped gallery copy into the ImageFolder that is
        /// returned.
        /// </summary>
        public DataTransformer _DataTransformer;

        #region Settings
        public ThumbManagerMultiThreaded _ThumbManager;
        public MediaGallery_Transformable _Gallery;
        public MediaGallery_Config _GalleryConfig;
        public SkinManager _SkinManager;
        public WindowManager _WindowManager;
        public ApplicationManager _ApplicationManager;
        #endregion


        #region Navigation Control
        public MyNavigation _navThread;                         // The list of all things that were set that were user requested.
        public MyNavigationNode _currentNavNode;                // The current nav node being used to display.
        #endregion


        #region Directory
        string _MyGalleryDataPath;                              // Path in Documents Folder where all data for the program goes.
        string _ErrorConfigFolderPath;                          // Path to where the failed config files go.
        string _ThumbManagerConfigPath;                         // Path to this config file.
        string _GalleryConfigPath;                              // Path to this config file.
        string _GalleryDBPath;                                  // Path to this DB file.
        string _SkinManagerConfigPath;                          // Path to this config file.
        string _WindowManagerConfigPath;                        // Path to this config file.
        string _ApplicationManagerConfigPath;                   // Path to this config file.
        #endregion
        #region PropertyHolder
        #endregion
        #region Lazy
        #region Events
        #endregion
        #region MThreaded Shared Vars
        #endregion
        #region NonProperty Vars
        #endregion
        #endregion
        #region Main
        public Manager(Window WindowHost) {
            #region Input Sanitation

            #endregion
            #region Data Init
            _DataTransformer = new DataTransformer();
            
            _ThumbManager = new ThumbManagerMultiThreaded();
            _Gallery = new MediaGallery_Transformable();
            // The config object is given the same gallery instance, so importing gallery config
            // acts on the gallery that was just loaded from the DB file.
            _GalleryConfig = new MediaGallery_Config(_Gallery);
            _SkinManager = new SkinManager();
            _WindowManager = new WindowManager(WindowHost);
            _ApplicationManager = new ApplicationManager();

            _navThread = new MyNavigation();
            // The history starts with one Home node with an empty path, so _currentNavNode is set
            // before any user navigation.
            _navThread.Add(new MyNavigationNode("", MyNavigationNode.DisplayState.Home));
            _currentNavNode = _navThread.Get();

            #endregion
            #region Directory Init
            // All config and DB paths are built by plain string concatenation with backslashes
            // under this one folder, so moving the folder means changing only this line.
            _MyGalleryDataPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\JMC Gallery Data";
            _ErrorConfigFolderPath = _MyGalleryDataPath + @"\Failed Config Files";
            _ThumbManagerConfigPath = _MyGalleryDataPath + @"\Config\Thumb Manager Config.xml";
            _GalleryConfigPath = _MyGalleryDataPath + @"\Config\Gallery Config.xml";
            _GalleryDBPath = _MyGalleryDataPath + @"\Config\Gallery DB.xml";
            _SkinManagerConfigPath = _MyGalleryDataPath + @"\Config\Skin Manager Config.xml";
            _WindowManagerConfigPath = _MyGalleryDataPath + @"\Config\Window Manager Config.xml";
            _ApplicationManagerConfigPath = _MyGalleryDataPath + @"\Config\Application Manager Config.xml";

            // The thumb DB location is assigned here, before SetupConfig runs, so it is in place
            // when the thumb config is imported and when CheckEmptyThumb runs.
            _ThumbManager._DBPath = _MyGalleryDataPath + @"\Thumb DB";

            #endregion
            #region Config Init
            SetupConfig();
            #endregion
        }

        private void SetupConfig() {
            #region Input Sanitation

            #endregion

            // A missing data folder is treated as a first run: the gallery is seeded with the
            // user's Pictures folder and the welcome dialog is shown modally, so the constructor
            // waits until it closes.
            if (new DirectoryInfo(_MyGalleryDataPath).Exists == false) {
                _Gallery.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                new Window_Welcome().ShowDialog();
            } else {
                ParseConfigCodeSnippet(_ThumbManagerConfigPath, "Thumb Image Configuration", _ThumbManager);
                // The gallery DB is imported and reconciled through Update before the gallery
                // config is applied, so that config acts on the reconciled folder list.
                ParseConfigCodeSnippet(_GalleryDBPath, "Gallery DB", _Gallery);
                try {
                    _Gallery.Update();
                } catch(Exception e) {
                    MessageBox.Show("Unable to Reconcile Thumb DB. Major Error.\r\nFile: " + _GalleryDBPath + "\r\nError Message:\r\n" + e.ToString(), "Internal Error");
                }
                ParseConfigCodeSnippet(_GalleryConfigPath, "Gallery Configuration", _GalleryConfig);
                // Runs after every gallery import, so an empty folder list, whether from a
                // missing, empty or failed DB file, is replaced by the default.
                if (_Gallery._mediaFolders.Count < 1) {
                    _Gallery.ResetToDefault();
                    MessageBox.Show("Empty Gallery. Default Applied.", "Warning");
                }
                ParseConfigCodeSnippet(_SkinManagerConfigPath, "Skin Configuration", _SkinManager);
                ParseConfigCodeSnippet(_WindowManagerConfigPath, "Window Configuration", _WindowManager);
                ParseConfigCodeSnippet(_ApplicationManagerConfigPath, "Application Configuration", _ApplicationManager);
            }

            _ThumbManager.CheckEmptyThumb();
            _WindowManager.UpdateWindowProperties();

            // Saving every config at the end of startup creates the data and Config folders on
            // first run, so the next start takes the import branch.
            WriteAll();
        }

        /// <summary>
        /// Imports one config file into obj. If the file is missing, the user is only told and obj
        /// keeps its current state. If the import throws, the user is shown the error and the bad
        /// file is copied, overwriting any earlier copy with the same name, into the failed-config
        /// folder.
        /// </summary>
        private void ParseConfigCodeSnippet(String path, String purpose, IXMLExportImport obj) {
            XmlTextReader myReader = null;
            if (new FileInfo(path).Exists == true) {
                try {
                    myReader = new XmlTextReader(path);
                    // With no resolver, the reader does not fetch external resources such as DTDs
                    // referenced by the file.
                    myReader.XmlResolver = null;
                    obj.ImportXML(myReader);
                } catch (Exception e) {
                    FileInfo file = new FileInfo(path);
                    DateTime now = DateTime.Now;
                    // The copy's name is the original file name, extension included, plus a
                    // timestamp with fields that are not zero-padded, and then the extension
                    // again, e.g. "Gallery Config.xml 1-2-3 4-5-6.xml".
                    FileInfo copy = new FileInfo(_ErrorConfigFolderPath + @"\" + file.Name + " " + now.Year + "-" +
                                                 now.Month + "-" + now.Day + " " + now.Hour + "-" + now.Minute +
                                                 "-" + now.Second + file.Extension);
                    MessageBox.Show("Unable to setup " + purpose + ".\r\nDefault Applied.\r\nFile: " + file.FullName + "\r\nMoved To: " + copy.FullName + "\r\nError Message:\r\n" + e.ToString(), "Parse Error");
                    if (!copy.Directory.Exists) {
                        copy.Directory.Create();
                    }
                    file.CopyTo(copy.FullName, true);
                }
                try {
                    // Runs after both success and failure. Any exception from closing, including
                    // when the reader was never created, is written to the console and ignored.
                    myReader.Close();
                } catch (Exception e) {
                    Console.WriteLine(e.ToString());
                }
            } else {
                MessageBox.Show(new FileInfo(path).FullName + " is missing.\r\nDefault Applied.\r\n", "File Missing");
            }
        }
        #endregion
        
        #region Write configs - Serialize
        // Performs a throw if extension path couldn't be accessed.
        private void WriteToFile(String text, String outPath) {
            #region Input Sanitation

            #endregion

            // The parent folder is created when missing. StreamWriter then replaces any existing
            // file, and WriteLine adds a trailing newline after the XML.
            FileInfo file = new FileInfo(outPath);
            if (!file.Directory.Exists) {
                file.Directory.Create();
            }

            TextWriter overwrite = new StreamWriter(outPath);
            overwrite.WriteLine(text);
            overwrite.Close();
        }

        public void WriteMediaGalleryConfig() {
            WriteToFile(_GalleryConfig.ExportXML(), _GalleryConfigPath);
        }

        public void WriteMediaGalleryData() {
            WriteToFile(_Gallery.ExportXML(), _GalleryDBPath);
        }

        public void WriteThumbManagerConfig() {
            WriteToFile(_ThumbManager.ExportXML(), _ThumbManagerConfigPath);
        }
        
        public void WriteSkinManagerConfig() {
            WriteToFile(_SkinManager.ExportXML(), _SkinManagerConfigPath);
        }

        public void WriteWindowManagerConfig() {
            WriteToFile(_WindowManager.ExportXML(), _WindowManagerConfigPath);
        }

        public void WriteApplicationManagerConfig() {
            WriteToFile(_ApplicationManager.ExportXML(), _ApplicationManagerConfigPath);
        }

        /// <summary>
        /// Saves all six managers' XML, each to its own path, in a fixed order. An exception from
        /// one write stops the writes after it.
        /// </summary>
        public void WriteAll() {
            WriteMediaGalleryConfig();
            WriteMediaGalleryData();
            WriteThumbManagerConfig();
            WriteSkinManagerConfig();
            WriteWindowManagerConfig();
            WriteApplicationManagerConfig();
        }
        #endregion

        #region Public Input/Output
        #region Mutate Data
        public ImageFolder GetHome() {
            // The whole gallery is cloned so that Overview reshapes only the copy and not
            // _Gallery.
            MediaGallery_Transformable temp = _Gallery.Clone();
            temp.Overview();
            return _DataTransformer.MediaGalleryToImageFolder(temp, true);
        }

        public ImageFolder GetOverview(string MFPath) {
            // Find must resolve MFPath to a folder, because its result is cloned at once. GetView
            // checks this before it dispatches to any of the path-based views.
            MediaGallery_Transformable temp = new MediaGallery_Transformable(_Gallery.Find(MFPath).Clone());
            temp.Overview();
            return _DataTransformer.MediaGalleryToImageFolder(temp, true);
        }

        public ImageFolder GetFolderGroupPreview(string MFPath) {
            MediaGallery_Transformable temp = new MediaGallery_Transformable(_Gallery.Find(MFPath).Clone());
            temp.GroupView();
            return _DataTransformer.MediaGalleryToImageFolder(temp, true);
        }

        public ImageFolder GetFolderPreview(string MFPath) {
            MediaGallery_Transformable temp = new MediaGallery_Transformable(_Gallery.Find(MFPath).Clone());
            temp.DetailedView();
            return _DataTransformer.MediaGalleryToImageFolder(temp, true);
        }

        public ImageFolder GetFolderGroup(string MFPath) {
            MediaGallery_Transformable temp = new MediaGallery_Transformable(_Gallery.Find(MFPath).Clone());
            // Differs from GetOneFolder only in the depth passed to CutBranches (1 here, 0 there).
            // Both then flatten, drop empty folders and convert with false, whereas the preview
            // views pass true.
            temp.CutBranches(1);
            temp.FlatenFolders();
            temp.RemoveEmptyFolders();
            return _DataTransformer.MediaGalleryToImageFolder(temp, false);
        }

        public ImageFolder GetOneFolder(string MFPath) {
            MediaGallery_Transformable temp = new MediaGallery_Transformable(_Gallery.Find(MFPath).Clone());
            temp.CutBranches(0);
            temp.FlatenFolders();
            temp.RemoveEmptyFolders();
            return _DataTransformer.MediaGalleryToImageFolder(temp, false);
        }

        /// <summary>
        /// Picks the view for the current navigation node. A node whose path does not resolve in
        /// the gallery falls back to Home before its display mode is looked at, and an unrecognised
        /// mode also yields Home.
        /// </summary>
        public ImageFolder GetView()
        {
            if (_Gallery.Find(_currentNavNode.Path) == null)
            {
                return GetHome();
            }

            switch (_currentNavNode.DisplayMode)
            {
                case MyNavigationNode.DisplayState.Home:
                    return GetHome();
                case MyNavigationNode.DisplayState.Overview:
                    return GetOverview(_currentNavNode.Path);
                case MyNavigationNode.DisplayState.FolderGroupPreview:
                    return GetFolderGroupPreview(_currentNavNode.Path);
                case MyNavigationNode.DisplayState.FolderPreview:
                    return GetFolderPreview(_currentNavNode.Path);
                case MyNavigationNode.DisplayState.FolderGroup:
                    return GetFolderGroup(_currentNavNode.Path);
                case MyNavigationNode.DisplayState.OneFolder:
                    return GetOneFolder(_currentNavNode.Path);
                default:
                    return GetHome();
            }
        }
        #endregion
        #endregion
    }
}
