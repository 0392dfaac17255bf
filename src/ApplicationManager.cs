/*
 * Holds the application's saved settings, writes them to and reads them from a flat XML fragment,
 * and runs an update check against a remote version file. ApplicationManager starts from the
 * constant defaults, can be overwritten by ImportXML, and writes itself back with ExportXML in the
 * same fixed element order. Its update methods pass the work to a nested AsyncVersionCheck. That
 * class downloads the version XML on a BackgroundWorker thread, saves a copy to disk and parses it
 * into a shared LatestVersionInfo. When the worker completes, it compares that version with the
 * running assembly's version and may show a dialog, and a busy flag keeps only one check running
 * at a time.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Net;
using System.ComponentModel;
using System.Windows;
using System.Reflection;

namespace FenteTro
{
    /// <summary>
    /// Contract for objects that write themselves to an XML string and read themselves back from a
    /// reader positioned at that same markup.
    /// </summary>
    public interface IXMLExportImport
    {
        #region Functions
        string ExportXML();
        void ImportXML(XmlTextReader reader);
        #endregion
    }

    /// <summary>
    /// Settings object whose public fields are the live values; the const fields supply what
    /// ResetToDefault restores.
    /// </summary>
    public class ApplicationManager : IXMLExportImport
    {
        #region Public Variables
        public const bool _default_use3DHome = true;
        public const bool _default_useFolderGroup = false;
        public const int _default_L1_size = 50;
        public const int _default_L2_size = 150;
        public const int _default_L3_size = 600;
        public const bool _default_checkUpdateBool = true;
        public const int _default_checkUpdateAfterDays = 7;
        /// <summary>
        /// DateTime cannot be a const, so this default is an instance field, unlike the other
        /// defaults.
        /// </summary>
        public DateTime _default_lastDateChecked = new DateTime(2000, 01, 01);
        public const int _default_checkUpdateLevel = 2;

        public bool _use3DHome;
        public bool _useFolderGroup;
        public int _L1_size;
        public int _L2_size;
        public int _L3_size;
        public bool _checkUpdateBool;
        public int _checkUpdateAfterDays;
        public DateTime _lastDateChecked;
        /// <summary>
        /// Sets how small a version difference opens the update dialog: 1 reacts to major only, 2
        /// also to minor, 3 also to build, and above 3 shows the dialog even when nothing is newer.
        /// </summary>
        public int _checkUpdateLevel;
        public AsyncVersionCheck _asyncChecker;
        #endregion
        /// <summary>
        /// The checker is created first, then every setting gets its default, so a new instance
        /// holds defaults until ImportXML runs.
        /// </summary>
        public ApplicationManager()
        {
            _asyncChecker = new AsyncVersionCheck();
            ResetToDefault();
        }
        public void CheckUpdate_Auto()
        {
            // Example: last checked on day D with 7 days gives D+7; until the current time reaches
            // that point the comparison is positive and nothing runs.
            if (_lastDateChecked.AddDays(_checkUpdateAfterDays).CompareTo(DateTime.Now) > 0) //If _lastDateChecked+7days > currentDate => return
                return;

            // Automatic checks stay quiet, with no error boxes and no status window, and use the
            // configured level.
            _asyncChecker.CheckUpdate(_checkUpdateLevel, false, false);
            // The date is stamped when the check is started, not when it succeeds, so a failed
            // download still postpones the next automatic check.
            _lastDateChecked = DateTime.Now;

            // CheckUpdate returns before the download finishes, so these lines print whatever
            // LatestVersion held from an earlier run, or empty strings on the first.
            Console.WriteLine(_asyncChecker.LatestVersion._versionNumber);
            Console.WriteLine(_asyncChecker.LatestVersion._URL);
        }
        public void CheckUpdate_Manual()
        {
            // Level 9 is above 3, so a finished manual check always shows the dialog, even when no
            // newer version exists, and it shows errors and the status window.
            _asyncChecker.CheckUpdate(9, true, true);
            _lastDateChecked = DateTime.Now;
        }
        public override string ToString() { return ExportXML(); }
        /// <summary>
        /// Builds the markup by concatenation in exactly the order ImportXML reads it; values go
        /// through ToString under the current culture, so the DateTime must be parsed back under a
        /// culture that reads the same format.
        /// </summary>
        public string ExportXML()
        {
            string output = "<ApplicationManager>\r\n";
            output += "<_use3DHome>" + _use3DHome + "</_use3DHome>\r\n";
            output += "<_useFolderGroup>" + _useFolderGroup + "</_useFolderGroup>\r\n";
            output += "<_L1_size>" + _L1_size + "</_L1_size>\r\n";
            output += "<_L2_size>" + _L2_size + "</_L2_size>\r\n";
            output += "<_L3_size>" + _L3_size + "</_L3_size>\r\n";
            output += "<_checkUpdateBool>" + _checkUpdateBool.ToString() + "</_checkUpdateBool>\r\n";
            output += "<_checkUpdateAfterDays>" + _checkUpdateAfterDays.ToString() + "</_checkUpdateAfterDays>\r\n";
            output += "<_lastDateChecked>" + _lastDateChecked.ToString() + "</_lastDateChecked>\r\n";
            output += "<_checkUpdateLevel>" + _checkUpdateLevel.ToString() + "</_checkUpdateLevel>\r\n";
            output += "</ApplicationManager>\r\n";

            return output;
        }
        public void ImportXML(XmlTextReader reader)
        {
            // Reads strictly in sequence: each ReadStartElement throws an XmlException if the next
            // element has another name, so a missing or reordered element stops the import
            // partway, with the earlier fields already overwritten.
            reader.ReadStartElement("ApplicationManager");
            reader.ReadStartElement("_use3DHome");
            // Boolean.Parse accepts the True/False text that bool.ToString writes, ignoring case;
            // any other text throws FormatException.
            _use3DHome = Boolean.Parse(reader.ReadString());
            reader.ReadEndElement();
            reader.ReadStartElement("_useFolderGroup");
            _useFolderGroup = Boolean.Parse(reader.ReadString());
            reader.ReadEndElement();
            reader.ReadStartElement("_L1_size");
            _L1_size = Int32.Parse(reader.ReadString());
            reader.ReadEndElement();
            reader.ReadStartElement("_L2_size");
            _L2_size = Int32.Parse(reader.ReadString());
            reader.ReadEndElement();
            reader.ReadStartElement("_L3_size");
            _L3_size = Int32.Parse(reader.ReadString());
            reader.ReadEndElement();
            reader.ReadStartElement("_checkUpdateBool");
            _checkUpdateBool = Boolean.Parse(reader.ReadString());
            reader.ReadEndElement();
            reader.ReadStartElement("_checkUpdateAfterDays");
            _checkUpdateAfterDays = Int32.Parse(reader.ReadString());
            reader.ReadEndElement();
            reader.ReadStartElement("_lastDateChecked");
            _lastDateChecked = DateTime.Parse(reader.ReadString());
            reader.ReadEndElement();
            reader.ReadStartElement("_checkUpdateLevel");
            _checkUpdateLevel = Int32.Parse(reader.ReadString());
            reader.ReadEndElement();
            // Consumes the closing ApplicationManager tag, leaving the reader after this block for
            // whatever the caller reads next.
            reader.ReadEndElement();
        }
        #region Private Functions
        /// <summary>
        /// Copies every default onto its field; the checker and its last result are left as they
        /// are.
        /// </summary>
        public void ResetToDefault()
        {
            _use3DHome = _default_use3DHome;
            _useFolderGroup = _default_useFolderGroup;
            _L1_size = _default_L1_size;
            _L2_size = _default_L2_size;
            _L3_size = _default_L3_size;
            _checkUpdateBool = _default_checkUpdateBool;
            _checkUpdateAfterDays = _default_checkUpdateAfterDays;
            _lastDateChecked = _default_lastDateChecked;
            _checkUpdateLevel = _default_checkUpdateLevel;
        }
        #endregion

        #region Subclasses
        /// <summary>
        /// Runs one update check at a time: CheckUpdate starts the worker, DoWork downloads and
        /// parses into _returnValue, and RunWorkerCompleted closes the status window, compares
        /// versions and clears the busy flags.
        /// </summary>
        public class AsyncVersionCheck
        {
            #region Variables
            BackgroundWorker _backgroundWorker;
            /// <summary>
            /// _isProcessing blocks overlapping checks from start to completion; _isFailed is set
            /// by DoWork, then read and cleared in RunWorkerCompleted.
            /// </summary>
            bool _isProcessing, _showError, _showStatus, _isFailed;
            int _checkUpdateLevel;
            Window_NewUpdate _WindowShowUpdates;
            Window_NewUpdateChecking _WindowCheckingUpdates;
            public class LatestVersionInfo
            {
                public DateTime _date;
                public string _versionNumber = "";
                public string _comment = "";
                public string _URL = "";
            }
            /// <summary>
            /// One instance is reused across checks; DoWork only overwrites the fields whose
            /// elements appear in the file, so absent ones keep values from an earlier check.
            /// </summary>
            LatestVersionInfo _returnValue = new LatestVersionInfo();
            #endregion
            public AsyncVersionCheck()
            {
                _showError = true;
                _showStatus = true;
                _checkUpdateLevel = 9;
                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
                _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_backgroundWorker_RunWorkerCompleted);
            }
            public void CheckUpdate(int checkUpdateLevel, bool showError, bool showStatus)
            {
                // A second call while a check is running is ignored and does not change the level
                // or the display flags.
                if (_isProcessing)
                    return;
                _isProcessing = true;
                _showError = showError;
                _showStatus = showStatus;
                _checkUpdateLevel = checkUpdateLevel;
                // The status window is created on the calling thread before the worker starts and
                // is closed in RunWorkerCompleted under the same _showStatus test, so the two must
                // stay in step.
                if (_showStatus)
                {
                    _WindowCheckingUpdates = new Window_NewUpdateChecking();
                    _WindowCheckingUpdates.Show();
                }
                _backgroundWorker.RunWorkerAsync();
            }
            public LatestVersionInfo LatestVersion
            {
                get { return _returnValue; }
            }
            void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
            {
                try
                {
                    //  Initialize an HttpWebRequest for the current URL. FENTETRO_UPDATE_URL, when set,
                    //  points it at another server, such as stubs/ served on this machine.
                    HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(Environment.GetEnvironmentVariable("FENTETRO_UPDATE_URL") ?? "http://updates.gallery-server.example/Documents/new_version.xml");
                    using HttpWebResponse webResponse = (HttpWebResponse)webReq.GetResponse();
                    Stream receiveStream = webResponse.GetResponseStream();
                    Encoding encode = System.Text.Encoding.GetEncoding("utf-8");
                    using StreamReader readStream = new StreamReader(receiveStream, encode);
                    Console.WriteLine("\r\nResponse stream received.");
                    // Reads up to 256 characters at a time and appends them until Read returns 0
                    // at the end of the stream.
                    Char[] read = new Char[256];
                    int count = readStream.Read(read, 0, 256);
                    string text = "";
                    while (count > 0) // Dump the file.
                    {
                        String str = new String(read, 0, count);
                        text = text + str;
                        count = readStream.Read(read, 0, 256);
                    }
                    Console.WriteLine(text);
                    Console.WriteLine("");

                    webResponse.Close();
                    readStream.Close();

                    // The downloaded text is saved under the user's Personal folder and parsed
                    // from that file rather than from memory; the directory is created when it
                    // does not exist.
                    string defaultInfo = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\ZENRETIX Gallery Data\\Config\\new_version.xml";
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(defaultInfo);
                    if (!fileInfo.Directory.Exists)
                        fileInfo.Directory.Create();
                    TextWriter tw = new StreamWriter(defaultInfo);
                    tw.WriteLine(text);
                    tw.Close();



                    using XmlTextReader reader = new XmlTextReader(defaultInfo);
                    // A null resolver stops the reader from fetching external DTDs or entities
                    // referenced by the downloaded file.
                    reader.XmlResolver = null;
                    // The root must be new_version, or ReadStartElement throws and the catch below
                    // marks the check failed.
                    reader.ReadStartElement("new_version");
                    // Steps past self-closing elements, which carry no text, so an empty field
                    // keeps its previous value.
                    while (reader.IsEmptyElement) { reader.Read(); }
                    // Loops while the reader is on a start tag; recognised children fill
                    // _returnValue and any other element is skipped along with its content.
                    while (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "version_number":
                                reader.ReadStartElement();
                                _returnValue._versionNumber = reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            case "version_date":
                                reader.ReadStartElement();
                                // An unreadable date throws here and fails the whole check, even
                                // when the other fields were read.
                                _returnValue._date = DateTime.Parse(reader.ReadString());
                                reader.ReadEndElement();
                                break;
                            case "version_comment":
                                reader.ReadStartElement();
                                _returnValue._comment = reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            case "version_url":
                                reader.ReadStartElement();
                                _returnValue._URL = reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            default:
                                reader.Skip();
                                break;
                        }
                        while (reader.IsEmptyElement) { reader.Read(); }
                    }
                    reader.ReadEndElement();
                }
                catch (Exception error)
                {
                    // Any failure in the download, the file write or the parsing ends up here;
                    // _isFailed makes RunWorkerCompleted skip the version comparison.
                    if (_showError)
                        MessageBox.Show("Unable to retrieve latest version info online.\nPlease make sure you have internet connection or try again later.\n\nError Detail:\n" + error.ToString(), "Error", MessageBoxButton.OK);
                    _isFailed = true;
                }
            }
            void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                if (_showStatus)
                {
                    _WindowCheckingUpdates.Close();
                }
                // The comparison runs only after a successful download, and its own parse errors
                // are caught separately so the flags below are still cleared.
                if (!_isFailed)
                {
                    try
                    {
                        CheckUpdate(_checkUpdateLevel);
                    }
                    catch (Exception error)
                    {
                        if (_showError)
                            MessageBox.Show("Unable to read the latest version info.\n\nError Detail:\n" + error.ToString(), "Error", MessageBoxButton.OK);
                    }
                }
                // Clearing both flags last lets the next CheckUpdate start from a clean state.
                _isProcessing = false;
                _isFailed = false;
            }
            /// <summary>
            /// Builds the dialog text, works out which part of the version is behind, and shows the
            /// dialog unless nothing qualifies.
            /// </summary>
            void CheckUpdate(int checkUpdateLevel)
            {
                string msg = "";
                msg += "Publish Date: " + _returnValue._date.ToShortDateString() + "\n";
                msg += "Comment: " + _returnValue._comment + "\n";
                // A part missing from the published version counts as 0. Each part weighs less than
                // the one before it, so 2.0.0 is above 1.10.0.
                string[] latestVersion = (_returnValue._versionNumber + ".0.0").Split(new char[] { '.' });
                string curVersionText = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // Assembly versions have four parts, so indexes 0 to 2 always exist here.
                string[] curVersion = curVersionText.Split(new char[] { '.' });
                int latestMain = Int32.Parse(latestVersion[0]);
                long latestSub = latestMain * 100000L + Int32.Parse(latestVersion[1]);
                long latestDetail = latestSub * 100000L + Int32.Parse(latestVersion[2]);
                int curMain = Int32.Parse(curVersion[0]);
                long curSub = curMain * 100000L + Int32.Parse(curVersion[1]);
                long curDetail = curSub * 100000L + Int32.Parse(curVersion[2]);
                int flag = -1;
                // The first matching branch wins, so flag names the most significant part that is
                // behind: 1 major, 2 minor, 3 build; 4 means nothing is newer but a level above 3
                // asks for the dialog anyway.
                if (checkUpdateLevel >= 1 && curMain < latestMain) flag = 1;
                else if (checkUpdateLevel >= 2 && curSub < latestSub) flag = 2;
                else if (checkUpdateLevel >= 3 && curDetail < latestDetail) flag = 3;
                else if (checkUpdateLevel > 3) flag = 4;
                else msg = ""; //Reset msg string because this software is newer than all update and thus it shouldn't show new_version window...
                // Only the final else empties the message, so that branch alone suppresses the
                // dialog; ShowDialog blocks until the user closes it.
                if (msg != "")
                {
                    _WindowShowUpdates = new Window_NewUpdate();
                    _WindowShowUpdates.SetInfo(flag, curVersionText, _returnValue._versionNumber, msg, _returnValue._URL);
                    _WindowShowUpdates.ShowDialog();
                }
            }
        }
        #endregion

    }

}
