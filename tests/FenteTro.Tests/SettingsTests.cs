/*
 * Round-trips the ApplicationManager and ThumbManagerMultiThreaded settings through XML, checks
 * that the automatic update check waits, and checks that the thumb DB folder is created on demand.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace FenteTro.Tests
{
    public class SettingsTests
    {
        static XmlTextReader Reader(string xml)
        {
            return new XmlTextReader(new StringReader(xml));
        }

        [Fact]
        public void ApplicationSettingsRoundTrip()
        {
            // Every field gets a set value, so the comparison of exports covers each one written.
            ApplicationManager saved = new ApplicationManager();
            saved._use3DHome = false;
            saved._useFolderGroup = true;
            saved._L1_size = 1;
            saved._L2_size = 2;
            saved._L3_size = 3;
            saved._checkUpdateBool = false;
            saved._checkUpdateAfterDays = 30;
            saved._lastDateChecked = new DateTime(2026, 11, 2, 13, 4, 5);
            saved._checkUpdateLevel = 3;

            ApplicationManager read = new ApplicationManager();
            read.ImportXML(Reader(saved.ExportXML()));

            // Comparing the export texts checks every exported field at once.
            Assert.Equal(saved.ExportXML(), read.ExportXML());
        }

        [Fact]
        public void AutoUpdateCheckWaitsItsDays()
        {
            ApplicationManager manager = new ApplicationManager();
            // The test expects a check six days back to be too recent for a new-made manager, so
            // no check runs and the date stays as set.
            DateTime checkedAt = DateTime.Now.AddDays(-6);
            manager._lastDateChecked = checkedAt;

            manager.CheckUpdate_Auto();

            Assert.Equal(checkedAt, manager._lastDateChecked);
        }

        [Fact]
        public void ThumbDbPathRoundTripsAndItsFolderIsMade()
        {
            // A unique parent keeps runs apart. The "&" in the last folder name tests the marker
            // that ExportXML uses in its place.
            string folder = Path.Combine(Path.GetTempPath(), "fentetro-" + Guid.NewGuid().ToString("N"), "thumbs & more");
            try
            {
                ThumbManagerMultiThreaded saved = new ThumbManagerMultiThreaded();
                saved._DBPath = folder;
                ThumbManagerMultiThreaded read = new ThumbManagerMultiThreaded();
                read.ImportXML(Reader(saved.ExportXML()));
                Assert.Equal(folder, read._DBPath);

                // DirectoryInfo.Create also makes the missing unique parent folder.
                read.CheckEmptyThumb();
                Assert.True(Directory.Exists(folder));
                // A second call finds the folder already there and must not fail.
                read.CheckEmptyThumb();
                Assert.True(Directory.Exists(folder));
            }
            finally
            {
                // The unique parent is deleted with everything in it, even when an assert failed.
                Directory.Delete(Path.GetDirectoryName(folder), true);
            }
        }
    }
}
