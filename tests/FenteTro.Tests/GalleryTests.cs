/*
 * Builds real folder trees with TempTree and checks MediaGallery's scan, root list, threaded and
 * plain rescans, and the XML round trips of the gallery and MediaGallery_Config. Config tests
 * change MediaFolder's static support lists, which TempTree's Dispose resets.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Xunit;

namespace FenteTro.Tests
{
    public class GalleryTests
    {
        /// <summary>
        /// File names are sorted, so the order the scan finds files in does not matter.
        /// </summary>
        static string[] Names(System.Collections.Generic.IEnumerable<string> paths)
        {
            return paths.Select(Path.GetFileName).OrderBy(n => n).ToArray();
        }

        static XmlTextReader Reader(string xml)
        {
            return new XmlTextReader(new StringReader(xml));
        }

        [Fact]
        public void ScanFindsSupportedFilesInTheWholeTree()
        {
            using (TempTree tree = new TempTree())
            {
                MediaGallery gallery = new MediaGallery();
                gallery.Add(tree.Root);

                MediaFolder root = gallery._mediaFolders.Single();
                // The extension match ignores case (r2.JPG). notes.txt is not in either list, and
                // clip.mp4 goes to the video paths.
                Assert.Equal(new[] { "r1.jpg", "r2.JPG", "r3.png" }, Names(root._imagePaths));
                Assert.Equal(new[] { "clip.mp4" }, Names(root._videoPaths));
                Assert.Equal(new[] { "d1.jpeg" }, Names(gallery.Find(tree.Deep)._imagePaths));
                // The two subfolders are sub and the file-less empty folder, which the scan still
                // keeps.
                Assert.Equal(2, root._subFolders.Count);
                Assert.Null(gallery.Find(Path.Combine(tree.Root, "nowhere")));
            }
        }

        [Fact]
        public void RootsAreAddedOnceRemovedAndReordered()
        {
            using (TempTree a = new TempTree("a"))
            using (TempTree b = new TempTree("b"))
            using (TempTree c = new TempTree("c"))
            {
                MediaGallery gallery = new MediaGallery();
                gallery.Add(a.Root);
                gallery.Add(b.Root);
                gallery.Add(c.Root);
                // The same folder spelled with a trailing "." must count as the root already
                // added.
                gallery.Add(a.Root + Path.DirectorySeparatorChar + ".");
                Assert.Equal(3, gallery._mediaFolders.Count);

                // Order a,b,c becomes a,c,b, then MoveDown(a) gives c,a,b.
                gallery.MoveUp(c.Root);
                Assert.Equal(new[] { a.Root, c.Root, b.Root }, gallery._mediaFolders.Select(mf => mf.Path));
                gallery.MoveDown(a.Root);
                Assert.Equal(new[] { c.Root, a.Root, b.Root }, gallery._mediaFolders.Select(mf => mf.Path));
                // c is already first and b already last, so these two calls change nothing. Only
                // Move(b, 0) reorders, to b,c,a.
                gallery.MoveUp(c.Root);
                gallery.MoveDown(b.Root);
                gallery.Move(b.Root, 0);
                Assert.Equal(new[] { b.Root, c.Root, a.Root }, gallery._mediaFolders.Select(mf => mf.Path));

                gallery.Remove(c.Root);
                // A subfolder path of a removed root matches no root, so this call must leave the
                // list as it is.
                gallery.Remove(Path.Combine(c.Root, "sub"));
                Assert.Equal(new[] { b.Root, a.Root }, gallery._mediaFolders.Select(mf => mf.Path));
                Assert.Equal(a.Sub, gallery.Find(a.Sub).Path);
            }
        }

        [Fact]
        public void ThreadedUpdateRescansAfterItsDelay()
        {
            using (TempTree tree = new TempTree())
            using (TempTree other = new TempTree("other"))
            using (TempTree extra = new TempTree("extra"))
            {
                MediaGallery gallery = new MediaGallery();
                gallery.Add(tree.Root);
                gallery.Add(other.Root);
                // tree.Sub becomes a third root. new.png is created only after the scan, so only a
                // rescan can find it.
                gallery.Add(tree.Sub);
                TempTree.Touch(Path.Combine(tree.Sub, "new.png"));

                MediaFolder last = gallery._mediaFolders[2];
                gallery.Update_threaded(ThreadPriority.Normal, 500);
                // Right after the call the threaded scan has not run yet because of its 500 ms
                // delay, so the last root still has s1 and s2 only.
                Assert.Equal(2, last._imagePaths.Count);

                // A root is added and removed again and again until the scan has done the last root.
                DateTime until = DateTime.Now.AddSeconds(10);
                // The ten-second limit makes the test fail instead of hanging if the rescan never
                // finishes.
                while ((last._imagePaths.Count < 3 || last._subFolders.Count < 1) && DateTime.Now < until)
                {
                    gallery.Add(extra.Root);
                    gallery.Remove(extra.Root);
                }
                Assert.Equal(new[] { "new.png", "s1.jpg", "s2.gif" }, Names(gallery.Find(tree.Sub)._imagePaths));
            }
        }

        [Fact]
        public void DbRoundTripKeepsAmpersandPathsAndUpdateReconcilesWithTheDisk()
        {
            using (TempTree tree = new TempTree("pics & more"))
            {
                MediaGallery saved = new MediaGallery();
                saved.Add(tree.Root);
                string xml = saved.ExportXML();
                // The root name holds "&", and the export must carry it only as a marker.
                Assert.DoesNotContain("&", xml);

                MediaGallery read = new MediaGallery();
                read.ImportXML(Reader(xml));
                // The imported gallery exports text equal to the saved one, and the marker turns
                // back into "&" in paths.
                Assert.Equal(xml, read.ExportXML());
                Assert.Equal(tree.Deep, read.Find(tree.Deep).Path);

                File.Delete(Path.Combine(tree.Root, "r1.jpg"));
                TempTree.Touch(Path.Combine(tree.Deep, "d2.bmp"));
                // Update must drop the deleted r1.jpg and pick up the new d2.bmp.
                read.Update();
                Assert.Equal(new[] { "r2.JPG", "r3.png" }, Names(read.Find(tree.Root)._imagePaths));
                Assert.Equal(new[] { "d1.jpeg", "d2.bmp" }, Names(read.Find(tree.Deep)._imagePaths));
            }
        }

        [Fact]
        public void ConfigRoundTripRestoresTheSettingsAndAChangedListRescans()
        {
            using (TempTree tree = new TempTree())
            {
                MediaGallery gallery = new MediaGallery();
                gallery.Add(tree.Root);
                MediaGallery_Config config = new MediaGallery_Config(gallery);
                // These values differ from the defaults. After the export, resetting to the
                // defaults makes the imported lists differ from the ones in force.
                MediaFolder._imageSupport = ".png";
                MediaFolder._videoSupport = "";
                MediaGallery_Transformable._reduceDetailOption = MediaGallery_Transformable.ReduceDetailOption.Uniform;
                string xml = config.ExportXML();
                MediaFolder.ResetToDefault();
                MediaGallery_Transformable._reduceDetailOption = MediaGallery_Transformable.ReduceDetailOption.Continues;

                config.ImportXML(Reader(xml));

                Assert.Equal(".png", MediaFolder._imageSupport);
                Assert.Equal("", MediaFolder._videoSupport);
                Assert.Equal(MediaGallery_Transformable.ReduceDetailOption.Uniform, MediaGallery_Transformable._reduceDetailOption);
                // The differing lists trigger a rescan under ".png" only, so r3.png is the only
                // image and there are no videos.
                Assert.Equal(new[] { "r3.png" }, Names(gallery.Find(tree.Root)._imagePaths));
                Assert.Empty(gallery.Find(tree.Root)._videoPaths);
            }
        }

        [Fact]
        public void ConfigWithTheListInForceDoesNotRescan()
        {
            using (TempTree tree = new TempTree())
            {
                MediaGallery gallery = new MediaGallery();
                gallery.Add(tree.Root);
                MediaGallery_Config config = new MediaGallery_Config(gallery);
                string xml = config.ExportXML();
                // later.jpg is added after the scan. It can appear only if the import rescans.
                TempTree.Touch(Path.Combine(tree.Root, "later.jpg"));

                config.ImportXML(Reader(xml));

                // The imported lists equal the ones in force, so there is no rescan and the count
                // stays at 3.
                Assert.Equal(3, gallery.Find(tree.Root)._imagePaths.Count);
            }
        }

        [Fact]
        public void BrokenConfigLeavesTheSettingsInForce()
        {
            MediaGallery_Config config = new MediaGallery_Config(new MediaGallery());
            // "Sideways" is no ReduceDetailOption name, so Enum.Parse throws. Both lists are read
            // before that, and the image list is also altered, so an applied list would show.
            string xml = config.ExportXML().Replace("Spectrum", "Sideways").Replace(".bmp;", "");

            Assert.ThrowsAny<Exception>(() => config.ImportXML(Reader(xml)));

            // ImportXML assigns nothing before the whole block has been read, so the failed import
            // must leave the defaults in place.
            Assert.Equal(MediaFolder._default_imageSupport, MediaFolder._imageSupport);
            Assert.Equal(MediaGallery_Transformable.ReduceDetailOption.Spectrum, MediaGallery_Transformable._reduceDetailOption);
        }
    }
}
