/*
 * Manages the application's visual theme as four categories of XAML resource dictionaries
 * (Background, Button, Textbox, Other), each holding a fixed list of skin files and the index of
 * the selected one. load merges the selected file of every category into a new dictionary and
 * replaces the application's resources with it, so an index change takes effect only once load
 * runs. Categories are looked up by name, and skins by their file name without folder or
 * extension. ExportXML writes the selected skin of each category, and ImportXML reads those pairs
 * back, selecting by name before reloading.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml;
using System.Windows.Controls;

namespace FenteTro {
    public class SkinManager:IXMLExportImport {

        /// <summary>
        /// Category order here is the merge order in load. WPF searches merged dictionaries from
        /// the last one added, so a key defined in several skins resolves to the one from the later
        /// category.
        /// </summary>
        private Collection<SkinList> _skinDB = new Collection<SkinList>();
        /// <summary>
        /// One category: the skin files on offer and the index of the selected one. The index stays
        /// -1 until set and must be valid before CurrentSkin is read.
        /// </summary>
        private class SkinList {
            public Collection<SkinNode> _list = new Collection<SkinNode>();
            private string _name = "";
            public int _index = -1;
            
            public SkinList() {}
            public SkinList(string name) {
                _name = name;
            }

            /// <summary>
            /// Lists compare equal by name alone, which lets GetSkinList find a stored list by
            /// calling IndexOf with a new, empty list of the same name.
            /// </summary>
            public static bool operator == (SkinList x, SkinList y) {
                return x._name.Equals(y._name);
            }
            public static bool operator !=(SkinList x, SkinList y) {
                return !(x == y);
            }
            public override bool Equals(object obj) {
                if (obj.GetType() != typeof(SkinList))
                    return false;
                return this == (SkinList)obj;
            }
            public override int GetHashCode() {
                return _name.GetHashCode();
            }

            public string Name {
                get { return _name; }
            }
            public SkinNode CurrentSkin {
                get { return _list[_index]; }
            }
            public void SetIndex(string skinName) {
                // The name is wrapped in a folder and an extension so that the SkinNode
                // constructor strips them off again, giving a node whose Name equals skinName;
                // IndexOf then matches by name. An unknown name leaves the selection unchanged.
                int index = _list.IndexOf(new SkinNode("junk\\" + skinName + ".junk"));
                if (index > -1) _index = index;
            }
            public string GetSkinName(int index) {
                return _list[index].Name;
            }
            public string[] GetSkinNames() {
                string[] output = new string[_list.Count];
                for (int i = 0; i < _list.Count; i++)
                    output[i] = _list[i].Name;
                return output;
            }
            /// <summary>
            /// Joins names with single spaces, for example "Default Red". An empty list gives an
            /// empty string instead of reaching the Substring that trims the trailing space.
            /// </summary>
            public string GetSkinNamesInOneLine() {
                string[] temp = GetSkinNames();
                string tempstr = "";
                foreach (string str in temp)
                    tempstr += str + " ";
                if (tempstr != "")
                    return tempstr.Substring(0, tempstr.Length - 1);
                else return "";
            }
        }
        /// <summary>
        /// One skin file, identified by its file name without folder or extension.
        /// </summary>
        private class SkinNode {
            private string _name = "";
            private string _filePath = "";
            private string _parentPath = "";
            public SkinNode(string filePath) {
                FilePath = filePath;
            }

            /// <summary>
            /// Equality uses only the derived name, so two files with the same name in different
            /// folders compare equal.
            /// </summary>
            public static bool operator == (SkinNode x, SkinNode y) {
                return x._name.Equals(y._name);
            }
            public static bool operator != (SkinNode x, SkinNode y){
                return !(x == y);
            }
            public override bool Equals(object obj) {
                if (obj.GetType() != typeof(SkinNode))
                    return false;
                return this == (SkinNode)obj;
            }
            public override int GetHashCode() {
                return _filePath.GetHashCode();
            }

            public string Name { get { return _name; } }
            public string FilePath {
                get { return _filePath; }
                set {
                    _filePath = value;
                    _name = _filePath;
                    // For ..\Skins\Button\Default.xaml, cutting at the last dot gives
                    // ..\Skins\Button\Default, cutting after the last backslash gives Default, and
                    // ParentPath is ..\Skins\Button. A path with no dot or no backslash makes
                    // Substring throw.
                    _name = _name.Substring(0, _name.LastIndexOf("."));
                    _name = _name.Substring(_name.LastIndexOf("\\") + 1);
                    _parentPath = _filePath.Substring(0, _filePath.LastIndexOf("\\"));
                }
            }
            public string ParentPath { get { return _parentPath; } }
        }
        public SkinManager() {
            // Lists must be filled and their indexes set before load, which reads each
            // CurrentSkin.
            StoreSkins();
            load();
        }
        /// <summary>
        /// Builds a fresh manager, then copies only the selected indexes. The constructor calls
        /// load, which swaps Application.Current.Resources to the default skins, so the copied
        /// indexes are loaded again.
        /// </summary>
        public SkinManager Clone() {
            SkinManager clone = new SkinManager();
            foreach (SkinList list in _skinDB)
                clone.GetSkinList(list.Name)._index = list._index;
            clone.load();
            return clone;
        }

        private void StoreSkins() {
            SkinList backgroundList = new SkinList("Background");
            backgroundList._list.Add(new SkinNode(@"..\Skins\Background\Default.xaml"));
            backgroundList._list.Add(new SkinNode(@"..\Skins\Background\Dark Red Gradient.xaml"));
            backgroundList._list.Add(new SkinNode(@"..\Skins\Background\Dark Orange Gradient.xaml"));
            backgroundList._list.Add(new SkinNode(@"..\Skins\Background\Dark Yellow Ripple.xaml"));
            backgroundList._list.Add(new SkinNode(@"..\Skins\Background\Dark Green Ripple.xaml"));
            backgroundList._list.Add(new SkinNode(@"..\Skins\Background\Dark Blue Gradient.xaml"));
            backgroundList._list.Add(new SkinNode(@"..\Skins\Background\Light Violet Gradient.xaml"));
            backgroundList._list.Add(new SkinNode(@"..\Skins\Background\Dark Gray Ripple.xaml"));
            // Index 0 is the Default file in every list, which the constructor and ResetToDefault
            // rely on. The order of the Add calls fixes the index of every other skin.
            backgroundList._index = 0;
            _skinDB.Add(backgroundList);
            SkinList buttonList = new SkinList("Button");
            buttonList._list.Add(new SkinNode(@"..\Skins\Button\Default.xaml"));
            buttonList._list.Add(new SkinNode(@"..\Skins\Button\Light Gray Blue.xaml"));
            buttonList._list.Add(new SkinNode(@"..\Skins\Button\Normal Gray Red.xaml"));
            buttonList._list.Add(new SkinNode(@"..\Skins\Button\Normal Gray Orange.xaml"));
            buttonList._list.Add(new SkinNode(@"..\Skins\Button\Normal Gray Yellow.xaml"));
            buttonList._list.Add(new SkinNode(@"..\Skins\Button\Normal Gray Green.xaml"));
            buttonList._list.Add(new SkinNode(@"..\Skins\Button\Normal Gray Blue.xaml"));
            buttonList._list.Add(new SkinNode(@"..\Skins\Button\Normal Gray Violet.xaml"));
            buttonList._list.Add(new SkinNode(@"..\Skins\Button\Normal Gray Gray.xaml"));
            buttonList._index = 0;
            _skinDB.Add(buttonList);
            SkinList textboxList = new SkinList("Textbox");
            textboxList._list.Add(new SkinNode(@"..\Skins\Textbox\Default.xaml"));
            textboxList._list.Add(new SkinNode(@"..\Skins\Textbox\Red.xaml"));
            textboxList._list.Add(new SkinNode(@"..\Skins\Textbox\Orange.xaml"));
            textboxList._list.Add(new SkinNode(@"..\Skins\Textbox\Yellow.xaml"));
            textboxList._list.Add(new SkinNode(@"..\Skins\Textbox\Green.xaml"));
            textboxList._list.Add(new SkinNode(@"..\Skins\Textbox\Blue.xaml"));
            textboxList._list.Add(new SkinNode(@"..\Skins\Textbox\Violet.xaml"));
            textboxList._list.Add(new SkinNode(@"..\Skins\Textbox\Gray.xaml"));
            textboxList._index = 0;
            _skinDB.Add(textboxList);

            SkinList otherList = new SkinList("Other");
            otherList._list.Add(new SkinNode(@"..\Skins\Other\Default.xaml"));
            otherList._index = 0;
            _skinDB.Add(otherList);
        }
        
        public void load() {
            Collection<SkinNode> currentSkins = new Collection<SkinNode>();
            foreach (SkinList list in _skinDB) {
                currentSkins.Add(list.CurrentSkin);
            }
            
            ResourceDictionary newResource = new ResourceDictionary();
            foreach (SkinNode node in currentSkins) {
                // Each relative path is loaded as a component resource of the application. The
                // result is cast with as, so a file whose root is not a ResourceDictionary yields
                // null.
                newResource.MergedDictionaries.Add(Application.LoadComponent(new Uri(node.FilePath, UriKind.Relative)) as ResourceDictionary);
            }
            // Replaces the whole application-level dictionary at once, dropping the entries of any
            // earlier skin selection.
            Application.Current.Resources = newResource;
        }

        #region Set SkinIndex Methods
        public void SetSkinIndex_load(string listName, int index) {
            SetSkinIndex(listName, index);
            load();
        }
        public void SetSkinIndex_load(string listName, string skinName) {
            SetSkinIndex(listName, skinName);
            load();
        }
        private void SetSkinIndex(string listName, int index) {
            // No range check is made here: an index outside the list is stored and only fails when
            // load reads CurrentSkin.
            GetSkinList(listName)._index = index;
        }
        private void SetSkinIndex(string listName, string skinName) {
            GetSkinList(listName).SetIndex(skinName);
        }
        #endregion
        #region Get Methods
        private SkinList GetSkinList(string listName) {
            // An unknown category name makes IndexOf return -1, and the indexer then throws.
            return _skinDB[_skinDB.IndexOf(new SkinList(listName))];
        }
        public string[] GetSkinNames(string listName) {
            return GetSkinList(listName).GetSkinNames();
        }
        public int GetSkinIndex(string listName) {
            return GetSkinList(listName)._index;
        }
        #endregion

        public override string ToString() {
            return ExportXML();
        }
        public string ExportXML() {
            string output = "<SkinsManager>\r\n";
            foreach (SkinList list in _skinDB) {
                output += "<Skin>\r\n";
                output += "<ListName>" + list.Name + "</ListName>\r\n";
                // Only the selected skin's name is written, not its path or index; ImportXML maps
                // the name back through SetIndex.
                output += "<SkinName>" + list.CurrentSkin.Name + "</SkinName>\r\n";
                output += "</Skin>\r\n";
            }
            output += "</SkinsManager>\r\n";
            return output;
        }
        public void ImportXML(XmlTextReader reader) {
            reader.ReadStartElement("SkinsManager");
                while (reader.IsEmptyElement) reader.Read();
                while (reader.IsStartElement("Skin")) {
                    ImportXMLInner(reader);
                    while (reader.IsEmptyElement) reader.Read();
                }
            reader.ReadEndElement();
            load();
        }
        private void ImportXMLInner(XmlTextReader reader) {
            // Children must come in the order ListName then SkinName, because each
            // ReadStartElement checks the element name and throws on a mismatch.
            reader.ReadStartElement("Skin");
                reader.ReadStartElement("ListName");
                    string _listname = reader.ReadString();
                reader.ReadEndElement();
                reader.ReadStartElement("SkinName");
                    string _skinname = reader.ReadString();
                reader.ReadEndElement();
            reader.ReadEndElement();

            // Sets the index only; ImportXML calls load once after all entries are read.
            SetSkinIndex(_listname, _skinname);
        }

        public void ResetToDefault() {
            // Resets every category, then applies them all with a single load.
            foreach (SkinList list in _skinDB)
                list._index = 0;
            load();
        }
    }
}
