/*
 * Remembers a window's position, size and state so they can be saved as XML and restored.
 * SetPropertiesMain copies the live window's bounds into the fields, depending on the saved state
 * mode. UpdateWindowProperties pushes the fields back onto the window. ExportXML and ImportXML
 * move the same six fields to and from text, and ImportXML applies them at once. In Auto mode, a
 * second field records whether the window was left normal or maximized, and that state is
 * reproduced on restore.
 */
using System;
using System.Windows;
using System.Xml;

namespace FenteTro {
    public class WindowManager:IXMLExportImport {
        //Default Values
        public const int _default_locationX = 0;
        public const int _default_locationY = 0;
        public const int _default_width = 800;
        public const int _default_height = 600;
        /// <summary>
        /// Auto and NormalAuto take their bounds from the window when SetPropertiesMain runs;
        /// NormalFixed, Maximized and Minimized keep the stored bounds.
        /// </summary>
        public enum MyWindowState { Auto, Maximized, Minimized, NormalAuto, NormalFixed };
        public const MyWindowState _default_savedWindowState = MyWindowState.Auto;
        public const MyWindowState _default_savedWindowStateByAuto = MyWindowState.Maximized;
        /// <summary>
        /// Note: If WindowState is set to an auto value, the corresponding value to the auto value must be chosen in the second property
        /// </summary>
        public double _locationX;
        public double _locationY;
        public double _width;
        public double _height;
        public MyWindowState _savedWindowState;
        /// <summary>
        /// Read only when _savedWindowState is Auto. NormalAuto or NormalFixed restores a normal
        /// window; any other value restores a maximized one.
        /// </summary>
        public MyWindowState _savedWindowStateByAuto;
        private Window _targetWindow;

        public WindowManager(Window targetWindow) {
            _targetWindow = targetWindow;
            // Starts at 0,0 with a size of 800 by 600, in Auto mode with Maximized recorded.
            ResetToDefault();
        }
        public WindowManager Clone() {
            // The clone targets the same window, so applying either copy moves that same window.
            WindowManager clone = new WindowManager(_targetWindow);
            clone._locationX = _locationX;
            clone._locationY = _locationY;
            clone._width = _width;
            clone._height = _height;
            clone._savedWindowState = _savedWindowState;
            clone._savedWindowStateByAuto = _savedWindowStateByAuto;
            return clone;
        }

        public void SetProperties() {
            _locationX = _targetWindow.Left;
            _locationY = _targetWindow.Top;
            _width = _targetWindow.Width;
            _height = _targetWindow.Height;
        }
        public void SetPropertiesMain() {
            switch (_savedWindowState) {
                case (MyWindowState.Auto): {
                    // Bounds are captured only while the window is normal, so the last normal size
                    // survives a session that ends maximized. A minimized window is recorded as
                    // Maximized too.
                    if (_targetWindow.WindowState == WindowState.Normal) {
                        SetProperties();

                        _savedWindowStateByAuto = MyWindowState.NormalAuto;
                    } else {
                        _savedWindowStateByAuto = MyWindowState.Maximized;
                    }
                    break;
                }
                case (MyWindowState.NormalAuto): { SetProperties(); break; }
                default: { return; }
            }
        }

        public void UpdateWindowProperties() {
            // Bounds are written even when the state set afterwards is Maximized or Minimized.
            _targetWindow.Left = _locationX;
            _targetWindow.Top = _locationY;
            _targetWindow.Width = _width;
            _targetWindow.Height = _height;
            switch (_savedWindowState) {
                case (MyWindowState.Auto): {
                    // Only NormalAuto and NormalFixed give a normal window; any other recorded
                    // value, Minimized included, gives a maximized one.
                    if (_savedWindowStateByAuto == MyWindowState.NormalAuto || _savedWindowStateByAuto == MyWindowState.NormalFixed) {
                        _targetWindow.WindowState = WindowState.Normal;
                    } else {
                        _targetWindow.WindowState = WindowState.Maximized;
                    }
                    break;
                }
                case (MyWindowState.Maximized): { _targetWindow.WindowState = WindowState.Maximized; break; }
                case (MyWindowState.Minimized): { _targetWindow.WindowState = WindowState.Minimized; break; }
                case (MyWindowState.NormalAuto): { _targetWindow.WindowState = WindowState.Normal; break; }
                case (MyWindowState.NormalFixed): { _targetWindow.WindowState = WindowState.Normal; break; }
                default: return;
            }
        }

        public override string ToString() {
            return ExportXML();
        }
        public string ExportXML() {
            string output = "<WindowManager>\r\n";
            output += "<_locationX>" + _locationX.ToString() + "</_locationX>\r\n";
            output += "<_locationY>" + _locationY.ToString() + "</_locationY>\r\n";
            output += "<_width>" + _width.ToString() + "</_width>\r\n";
            output += "<_height>" + _height.ToString() + "</_height>\r\n";
            output += "<_savedWindowState>" + _savedWindowState.ToString() + "</_savedWindowState>\r\n";
            output += "<_savedWindowStateByAuto>" + _savedWindowStateByAuto.ToString() + "</_savedWindowStateByAuto>\r\n";
            output += "</WindowManager>\r\n";
            return output;
        }
        public void ImportXML(XmlTextReader reader) {
            // Locals shadow the fields and start at defaults. Width and height start at -1, which
            // the finally block treats as not read, so the current field values are kept.
            double _locationX = _default_locationX;
            double _locationY = _default_locationY;
            double _width = -1;
            double _height = -1;
            string __savedWindowState = "Auto";
            string __savedWindowStateByAuto = "Auto";
            try {
                // Elements must appear in exactly this order, because ReadStartElement throws on
                // any other name. Double.Parse throws on text that is not a number in the current
                // culture, which is also the culture ExportXML writes with.
                reader.ReadStartElement("WindowManager");
                reader.ReadStartElement("_locationX");
                _locationX = Double.Parse(reader.ReadString());
                reader.ReadEndElement();
                reader.ReadStartElement("_locationY");
                _locationY = Double.Parse(reader.ReadString());
                reader.ReadEndElement();
                reader.ReadStartElement("_width");
                _width = Double.Parse(reader.ReadString());
                reader.ReadEndElement();
                reader.ReadStartElement("_height");
                _height = Double.Parse(reader.ReadString());
                reader.ReadEndElement();
                reader.ReadStartElement("_savedWindowState");
                __savedWindowState = reader.ReadString();
                reader.ReadEndElement();
                reader.ReadStartElement("_savedWindowStateByAuto");
                __savedWindowStateByAuto = reader.ReadString();
                reader.ReadEndElement();
                reader.ReadEndElement();
            }
            finally {
                // The finally block stores whatever was parsed before a failure. For example, if
                // _width fails to parse, the location is stored, width and height keep their
                // values, and the state becomes Auto with Maximized recorded. The exception then
                // propagates, skipping UpdateWindowProperties.
                this._locationX = _locationX;
                this._locationY = _locationY;
                if (_width > -1)
                    this._width = _width;
                if (_height > -1)
                    this._height = _height;
                // An unrecognised state string leaves _savedWindowState unchanged.
                switch (__savedWindowState) {
                    case ("Auto"): { _savedWindowState = MyWindowState.Auto; break; }
                    case ("Maximized"): { _savedWindowState = MyWindowState.Maximized; break; }
                    case ("Minimized"): { _savedWindowState = MyWindowState.Minimized; break; }
                    case ("NormalAuto"): { _savedWindowState = MyWindowState.NormalAuto; break; }
                    case ("NormalFixed"): { _savedWindowState = MyWindowState.NormalFixed; break; }
                }
                switch (__savedWindowStateByAuto) {
                    case ("NormalAuto"): { _savedWindowStateByAuto = MyWindowState.NormalAuto; break; }
                    case ("NormalFixed"): { _savedWindowStateByAuto = MyWindowState.NormalFixed; break; }
                    // Any value other than NormalAuto or NormalFixed, including the initial Auto,
                    // records Maximized.
                    default: { _savedWindowStateByAuto = MyWindowState.Maximized; break; }
                }
            }
            // Applies the imported values to the window straight away.
            UpdateWindowProperties();
        }
        public void ResetToDefault() {
            _locationX = _default_locationX;
            _locationY = _default_locationY;
            _width = _default_width;
            _height = _default_height;
            _savedWindowState = _default_savedWindowState;
            _savedWindowStateByAuto = _default_savedWindowStateByAuto;
        }
        public Window TargetWindow {
            get { return _targetWindow; }
        }
    }
}
