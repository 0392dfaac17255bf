/*
 * Holds an ordered list of root MediaFolder trees and offers lookup, XML round-tripping, edits to
 * the list and rescans, either at once or on a new thread after a delay.
 * MediaGallery_Transformable reshapes the loaded trees for display. Each view first caps how many
 * files every folder keeps, then merges leaf folders into their parents and/or flattens trees into
 * single-level roots, and finally drops folders left with nothing. Reduction, merging and pruning
 * change the folder objects in place, and none of the transforms rescans a directory.
 */
using System;
using System.Threading;
using System.Runtime;
using System.Xml;
using System.IO;
using System.Timers;
using System.Windows.Controls;
using System.Collections.ObjectModel;




namespace FenteTro
{
    public class MediaGallery : IXMLExportImport
    {
        private int _millisecondDelay = 5000;
        public Collection<MediaFolder> _mediaFolders = new Collection<MediaFolder>();
    
        #region Constructor And Cloner
        public MediaGallery() { }        
        public MediaGallery(MediaFolder mediaFolder)
        {
            _mediaFolders.Add(mediaFolder);
        }
        /// <summary>
        /// Keeps the caller's collection itself rather than a copy, so later changes through either
        /// reference are shared.
        /// </summary>
        public MediaGallery(Collection<MediaFolder> CollectionMF)
        {
            _mediaFolders = CollectionMF;
        }   
        public MediaGallery Clone()
        {
            MediaGallery newMediaGallery = new MediaGallery();
            foreach (MediaFolder mf in _mediaFolders)
            {
                newMediaGallery._mediaFolders.Add(mf.Clone());
            }        
            return newMediaGallery;
        }
        #endregion Constructor And Cloner

        #region Update Methods
        public void Update()
        {
            // The roots are copied under the lock that the edit methods take, so that a root added,
            // removed or moved while Update_threaded scans does not break the loop.
            MediaFolder[] roots;
            lock (this) { roots = new MediaFolder[_mediaFolders.Count]; _mediaFolders.CopyTo(roots, 0); }
            foreach (MediaFolder mf in roots)
            {
                mf.Update();
            }
        }
        /// <summary>
        /// Starts a separate thread that waits millisecondDelay milliseconds and then runs Update
        /// at the given priority. The thread is a foreground thread, so the process stays up until
        /// the scan ends.
        /// </summary>
        public void Update_threaded(System.Threading.ThreadPriority priority, int millisecondDelay)
        {            
            _millisecondDelay = millisecondDelay;
            Thread updateThread = new Thread(Update_AfterDelay);
            updateThread.Priority = priority;
            updateThread.Start();
            // Spins until the new thread reports alive, so the call returns only after the thread
            // has started.
            while (updateThread.IsAlive == false) { }
        }
        private void Update_AfterDelay()
        {
            Thread.Sleep(_millisecondDelay);
            Update();           
        }
        #endregion Update Methods

        #region Navigation Methods
        /// <summary>
        /// Searches the roots in list order and returns the first match, so when roots overlap, the
        /// earlier root answers.
        /// </summary>
        public MediaFolder Find(String folderPath)
        {
            MediaFolder temp;

            foreach(MediaFolder mf in _mediaFolders)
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
            String output = "<MediaGallery>\r\n";
            output += "<_mediaFolders>\r\n";
            foreach (MediaFolder mf in _mediaFolders)
            {
                output += mf.ExportXML();
            }
            output += "</_mediaFolders>\r\n";
            output += "</MediaGallery>\r\n";

            return output;
        }

        /// <summary>
        /// Appends the roots it reads to the current list without clearing it. The trees come from
        /// the XML, not from disk.
        /// </summary>
        public void ImportXML(XmlTextReader reader)
        {
            reader.ReadStartElement("MediaGallery");
            reader.ReadStartElement("_mediaFolders");
            
            while (reader.IsEmptyElement) { reader.Read(); }
            while(reader.IsStartElement("MediaFolder"))
            {
                MediaFolder mediaFolder = new MediaFolder();
                mediaFolder.ImportXML(reader);                
                _mediaFolders.Add(mediaFolder);
                while (reader.IsEmptyElement) { reader.Read(); }
            }

            reader.ReadEndElement();
            reader.ReadEndElement();
        }
        #endregion Export Import

        #region Edit Methods
        /// <summary>
        /// Skips a folder whose path already appears among the roots, compared case-insensitively;
        /// an added folder keeps its file lists as given.
        /// </summary>
        public void Add(MediaFolder mediaFolder)
        {
            int index = CollectionIndex(mediaFolder.Path);
            if (index < 0)
            {
                lock (this) { _mediaFolders.Add(mediaFolder); }
            }
        }
        public void Add(String path)
        {
            int index = CollectionIndex(path);
            if (index < 0)
            {
                // The new folder's constructor scans its whole tree while the lock is held, so a
                // concurrent Update waits until that scan ends.
                lock (this) { _mediaFolders.Add(new MediaFolder(path)); }
            }
        }        
        public void Remove(String path)
        {
            int index = CollectionIndex(path);
            if (index > -1) { lock (this) { _mediaFolders.RemoveAt(index); } }
        }
        /// <summary>
        /// Resolves path with FileInfo and upper-cases both sides, so c:\pics matches a root stored
        /// as C:\Pics. A relative path is resolved against the current directory. Returns -1 when
        /// no root matches.
        /// </summary>
        private int CollectionIndex(String path)
        {
            path = new FileInfo(path).FullName.ToUpper();
            for (int i = 0; i < _mediaFolders.Count; i++)
            {
                if (_mediaFolders[i].Path.ToUpper() == path) { return i; }                
            }
            return -1;
        }
        /// <summary>
        /// toIndex counts positions after the removal: with roots A, B, C, Move(A, 2) removes A to
        /// leave B, C and inserts it at 2, giving B, C, A. toIndex must lie within 0 to Count - 1.
        /// </summary>
        public void Move(String path, int toIndex)
        {
            int index = CollectionIndex(path);
            if (index > -1)
            {
                MediaFolder temp = _mediaFolders[index];
                lock (this)
                {
                    _mediaFolders.RemoveAt(index);
                    _mediaFolders.Insert(toIndex, temp);
                }
            }
        }
        public void MoveUp(String path)
        {
            // A missing path gives index -1 and toIndex -2, and the top root gives toIndex -1, so
            // both cases do nothing.
            int index = CollectionIndex(path);
            int toIndex = index - 1;
            if (toIndex > -1) { Move(path, toIndex); }
        }
        public void MoveDown(String path)
        {
            // The last root gives toIndex equal to Count and is left alone. A missing path gives
            // toIndex 0, and Move then finds no index and does nothing.
            int index = CollectionIndex(path);
            int toIndex = index + 1;
            if (toIndex < _mediaFolders.Count) { Move(path, toIndex); }
        }
        /// <summary>
        /// Clears the roots and adds the user's Pictures folder, which is scanned at once on the
        /// calling thread.
        /// </summary>
        public void ResetToDefault()
        {
            lock (this) { _mediaFolders.Clear(); }
            Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
        }
        #endregion Edit Methods
    }



    public class MediaGallery_Transformable : MediaGallery
    {
        #region Constructor And Cloner
        public MediaGallery_Transformable() { }
        public MediaGallery_Transformable(MediaFolder mediaFolder)
            : base(mediaFolder)
        { }
        public MediaGallery_Transformable(Collection<MediaFolder> CollectionMF)
            : base(CollectionMF)
        { }
        /// <summary>
        /// Hides rather than overrides MediaGallery.Clone, so a call through a MediaGallery
        /// reference returns a plain MediaGallery.
        /// </summary>
        public new MediaGallery_Transformable Clone()
        {
            MediaGallery_Transformable newMediaGallery_Transformable = new MediaGallery_Transformable();
            foreach (MediaFolder mf in _mediaFolders)
            {
                newMediaGallery_Transformable._mediaFolders.Add(mf.Clone());
            }
            return newMediaGallery_Transformable;
        }
        #endregion Constructor And Cloner        


        #region Buttons
        public void Overview()
        {
            Overview(1, 1);
        }
        /// <summary>
        /// Reducing first caps the files each folder keeps before anything is merged. With the
        /// default 1 and 1, the merged root holds at most one image and one video from each scanned
        /// folder, since MergeLeaves(-1) collapses every tree into its root.
        /// </summary>
        public void Overview(int imageToCount, int videoToCount)
        {
            ReducedMediaCollection(imageToCount, videoToCount);
            MergeLeaves(-1);
            RemoveEmptyFolders();
        }
        public void DetailedView()
        {
            DetailedView(-1, -1);
        }
        /// <summary>
        /// Negative counts keep every file, so the default shows each folder of each tree as its
        /// own root with all its media.
        /// </summary>
        public void DetailedView(int imageToCount, int videoToCount)
        {
            ReducedMediaCollection(imageToCount, videoToCount);
            FlatenFolders();
            RemoveEmptyFolders();
        }
        public void GroupView()
        {
            GroupView(5, 5, 1);
        }
        /// <summary>
        /// With the defaults, each folder keeps up to five images and five videos. One merge pass
        /// lets each folder whose subfolders are all leaves absorb them, and the result is
        /// flattened to one root per remaining folder.
        /// </summary>
        public void GroupView(int imageToCount, int videoToCount, int GroupLevel)
        {
            ReducedMediaCollection(imageToCount, videoToCount);
            MergeLeaves(GroupLevel);
            FlatenFolders();
            RemoveEmptyFolders();
        }
        #endregion Buttons Methods


        #region Public Methods
        /// <summary>
        /// keepLevel counts levels kept below each root: 0 drops all subfolders, 1 keeps the
        /// children but drops the grandchildren, and a negative value changes nothing.
        /// </summary>
        public void CutBranches(int keepLevel)
        {
            foreach (MediaFolder mf in _mediaFolders)
            {
                ST_CutBranches(mf, keepLevel);
            }      
            
        }
        /// <summary>
        /// Replaces the roots with new single-level copies listed in pre-order, each folder before
        /// its subfolders: a root R with child A and grandchild B becomes R, A, B, none of them
        /// with subfolders.
        /// </summary>
        public void FlatenFolders()
        {
            Collection<MediaFolder> outputList = new Collection<MediaFolder>();

            foreach (MediaFolder mf in _mediaFolders)
            {
                ST_FlatenFolders(mf, outputList);
            }

            _mediaFolders = outputList;
        }
        public void MergeLeaves(int upLevel)
        {
            foreach (MediaFolder mf in _mediaFolders)
            {
                ST_MergeLeaves(mf, upLevel);
            }
        }
        public void ReducedMediaCollection(int imageToCount, int videoToCount)
        {
            foreach (MediaFolder mf in _mediaFolders)
            {
                ST_ReducedCollection(mf, imageToCount, videoToCount);
            }
        }        
        /// <summary>
        /// Prunes inside each tree first, so a root left with only emptied subfolders becomes empty
        /// and is dropped by the second pass.
        /// </summary>
        public void RemoveEmptyFolders()
        {
            foreach (MediaFolder mf in _mediaFolders)
            {
                ST_RemoveEmptyFolders(mf);
            }


            Collection<MediaFolder> newList = new Collection<MediaFolder>();
            foreach (MediaFolder mf in _mediaFolders)
            {
                if (mf.IsEmpty == false) { newList.Add(mf); }
            }
            _mediaFolders = newList;
        }
        /// <summary>
        /// Merges only the roots' own files into one folder; their subfolders are not carried over.
        /// The path starts as the first root's path and is replaced when the current directory path
        /// is longer than the next root's parent path, or when the next root is a drive root, which
        /// has no parent.
        /// </summary>
        public void MergeToOneFolder()
        {
            MediaFolder mf = new MediaFolder();

            foreach (MediaFolder inputMF in _mediaFolders)
            {
                // Path_NoUpdate changes only the location, so the files already collected in mf
                // stay. The first root sets the path because mf starts with an empty one.
                if (mf.Path == "" || inputMF.Directory.Parent == null || mf.Directory.FullName.Length > inputMF.Directory.Parent.FullName.Length) { mf.Path_NoUpdate = inputMF.Path; }
                foreach (String path in inputMF._imagePaths) { mf._imagePaths.Add(path); }
                foreach (String path in inputMF._videoPaths) { mf._videoPaths.Add(path); }
            } 
            
            _mediaFolders = new Collection<MediaFolder>();
            _mediaFolders.Add(mf);
        }
        #endregion Public Methods

        #region Static Methods
        public static void ST_CutBranches(MediaFolder mediaFolder, int keepLevel)
        {
            if (keepLevel < 0) { return; }

            if (keepLevel == 0)
            {
                mediaFolder._subFolders.Clear();
                return;
            }

            foreach (MediaFolder mf in mediaFolder._subFolders)
            {
                ST_CutBranches(mf, keepLevel - 1);
            }
        }
        /// <summary>
        /// Appends a copy of mediaFolder holding its own files and no subfolders, then recurses
        /// into each subfolder. The input tree is only read.
        /// </summary>
        public static void ST_FlatenFolders(MediaFolder mediaFolder, Collection<MediaFolder> outputFolders)
        {
            MediaFolder mf = new MediaFolder();

            mf.Path_NoUpdate = mediaFolder.Path;
            foreach (String path in mediaFolder._imagePaths) { mf._imagePaths.Add(path); }
            foreach (String path in mediaFolder._videoPaths) { mf._videoPaths.Add(path); }            

            outputFolders.Add(mf);

            foreach (MediaFolder subFolder in mediaFolder._subFolders)
            {
                ST_FlatenFolders(subFolder, outputFolders);
            }
        }
        /// <summary>
        /// Runs one-level passes until upLevel passes are done or a pass finds the root without
        /// subfolders. A negative upLevel keeps going until the whole tree has been collapsed into
        /// mediaFolder.
        /// </summary>
        public static void ST_MergeLeaves(MediaFolder mediaFolder, int upLevel)
        {            
            for (int i = upLevel; i != 0; i--)
            {
                if (ST_MergeLeaves_OneLevelUp(mediaFolder) == false) { return; }
            }
        }
        /// <summary>
        /// If every subfolder is a leaf, their files are appended after this folder's own and the
        /// subfolders are cleared; otherwise each subfolder gets a pass. For R with leaf A and B
        /// holding leaf C, pass one folds C into B, pass two folds A and B into R, and pass three
        /// returns false.
        /// </summary>
        private static bool ST_MergeLeaves_OneLevelUp(MediaFolder mediaFolder)
        {
            if (mediaFolder._subFolders.Count == 0) { return false; }

            bool merge = true;
            foreach (MediaFolder mf in mediaFolder._subFolders)
            {
                if (mf._subFolders.Count > 0) { merge = false; break; }
            }

            if (merge == true)
            {
                foreach (MediaFolder mf in mediaFolder._subFolders)
                {
                    foreach (String path in mf._imagePaths) { mediaFolder._imagePaths.Add(path); }
                    foreach (String path in mf._videoPaths) { mediaFolder._videoPaths.Add(path); }
                }
                mediaFolder._subFolders.Clear();
                return true;
            }

            else
            {
                foreach (MediaFolder mf in mediaFolder._subFolders)
                {
                    ST_MergeLeaves_OneLevelUp(mf);
                }
                return true;
            }
        }
        public static void ST_ReducedCollection(MediaFolder mediaFolder, int imageToCount, int videoToCount)
        {
            mediaFolder._imagePaths = ST_ReducedCollection(mediaFolder._imagePaths, imageToCount);
            mediaFolder._videoPaths = ST_ReducedCollection(mediaFolder._videoPaths, videoToCount);

            foreach (MediaFolder mf in mediaFolder._subFolders)
            {
                ST_ReducedCollection(mf, imageToCount, videoToCount);
            }
        }
        /// <summary>
        /// A negative toCount, or a list already within the limit, returns the same list instance.
        /// A toCount of zero, or an empty list, returns a new empty list.
        /// </summary>
        public static Collection<String> ST_ReducedCollection(Collection<String> list, int toCount)
        {
            Collection<String> outputPaths = new Collection<String>();
            if (toCount < 0) { return list; }
            if (toCount == 0 || list.Count == 0) { return outputPaths; }
            if (list.Count <= toCount) { return list; }

            switch (_reduceDetailOption)
            {
                case ReduceDetailOption.Continues:
                    {
                        for (int i = 0; i < toCount; i++)
                        {
                            outputPaths.Add(list[i]);
                        }
                        break;
                    }
                // The step is (Count+1)/toCount, at least 1 here, and at most toCount items are
                // kept. For example, Count 10 and toCount 3 give step 3 and indices 0, 3, 6.
                case ReduceDetailOption.Uniform:
                    {                        
                        for (int i = 0; i < list.Count && outputPaths.Count < toCount; i += (list.Count + 1) / toCount)
                        {
                            outputPaths.Add(list[i]);
                        }
                        break;
                    }
                // Spreads the picks over the whole list at index floor(Count / toCount * i): Count
                // 10 and toCount 4 give 0, 2, 5, 7. Every index stays below Count because i is at
                // most toCount - 1.
                case ReduceDetailOption.Spectrum:
                    {
                        for (int i = 0; i < toCount; i++)
                        {
                            outputPaths.Add(list[(int)(((double)list.Count / toCount) * i)]);
                        }
                        break;
                    }
            }

            return outputPaths;
        }


        /// <summary>
        /// Prunes bottom-up, testing each subfolder's IsEmpty only after cleaning it: A holding B
        /// holding a fileless C loses C, then B. The remaining subfolders keep their order.
        /// </summary>
        public static void ST_RemoveEmptyFolders(MediaFolder mediaFolder)
        {
            Collection<MediaFolder> orderedSubMF = new Collection<MediaFolder>();

            foreach (MediaFolder mf in mediaFolder._subFolders)
            {
                ST_RemoveEmptyFolders(mf);
                if (mf.IsEmpty == false) { orderedSubMF.Add(mf); }
            }
            mediaFolder._subFolders = orderedSubMF;                        
        }

        public static ReduceDetailOption _reduceDetailOption = ReduceDetailOption.Spectrum;
        
        public enum ReduceDetailOption { Continues, Uniform, Spectrum }

        #endregion Static Methods
    }
}
