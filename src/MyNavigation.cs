/*
 * Keeps a back-and-forward history of view locations, each a path paired with a display mode, in
 * the manner of a browser. A cursor marks the current entry. Add drops any entries ahead of it
 * before appending, Previous and Next step it by one after checking HasPrevious and HasNext, and
 * Get(int) jumps it to any index. The string methods return the stored paths before, after or
 * around the cursor.
 */
using System;

namespace FenteTro {
    public class MyNavigationNode {
        public enum DisplayState { Home, Overview, FolderGroupPreview, FolderPreview, FolderGroup, OneFolder };
        public string Path;
        public DisplayState DisplayMode;
        public MyNavigationNode() { }
        public MyNavigationNode(string Path, DisplayState DisplayMode) {
            this.Path = Path;
            this.DisplayMode = DisplayMode;
        }
    }
    public class MyNavigation {
        private System.Collections.ObjectModel.Collection<MyNavigationNode> _navThread = new System.Collections.ObjectModel.Collection<MyNavigationNode>();
        /// <summary>
        /// Index of the current entry; it is -1 while the history is empty.
        /// </summary>
        private int _currentKey = -1;
        
        public MyNavigation() { }

        public void Add(MyNavigationNode navNode) {
            // Adding after going back discards the forward entries. With five entries and the
            // cursor at 2, entries 4 and 3 are removed, the cursor becomes 3 and the new node
            // takes index 3.
            if (_currentKey + 1 > 0) {
                while (_currentKey + 1 < _navThread.Count) {
                    _navThread.RemoveAt(_navThread.Count - 1);
                }
            }
            _currentKey++;
            _navThread.Add(navNode);
        }    
        public MyNavigationNode Get() {
            return Get(_currentKey);
        }
        public MyNavigationNode Get(int Key) {
            // Moves the cursor as well as reading, so later Previous, Next and Add calls work from
            // Key. An index outside the list throws from the indexer after the cursor has already
            // changed.
            _currentKey = Key;
            return _navThread[_currentKey];
        }

        public MyNavigationNode Previous() {
            if (! HasPrevious()) return null;
            _currentKey--;
            return _navThread[_currentKey];
        }
        public MyNavigationNode Next() {
            if (! HasNext()) return null;
            _currentKey++;
            return _navThread[_currentKey];
        }
        
        public bool HasPrevious() {
            return _currentKey > 0;
        }
        public bool HasNext() {
            return _currentKey + 1 < _navThread.Count;
        }

        public System.Collections.ObjectModel.Collection<string> ToHistoryString() {
            System.Collections.ObjectModel.Collection<string> navThreadString = new System.Collections.ObjectModel.Collection<string>();
            // Every entry before the cursor, so with the cursor at 3 entries 0, 1 and 2 are
            // returned.
            for (int i = 0; i < _currentKey; i++)
                navThreadString.Add(_navThread[i].Path);
            return navThreadString;
        }
        public System.Collections.ObjectModel.Collection<string> ToFutureString() {
            System.Collections.ObjectModel.Collection<string> navThreadString = new System.Collections.ObjectModel.Collection<string>();
            // Starts one past the cursor, so the current entry is in neither the history nor the
            // future list; ToString includes it.
            for (int i = _currentKey + 1; i < _navThread.Count; i++)
                navThreadString.Add(_navThread[i].Path);
            return navThreadString;
        }
        public System.Collections.ObjectModel.Collection<string> ToString() {
            System.Collections.ObjectModel.Collection<string> navThreadString = new System.Collections.ObjectModel.Collection<string>();
            for (int i = 0; i < _navThread.Count; i++)
                navThreadString.Add(_navThread[i].Path);
            return navThreadString;
        }
    }
}
