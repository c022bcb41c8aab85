using System;
using System.IO;
using System.Xml.Linq;

namespace ConfigLib
{
    /// <summary>
    /// Settings of the program, read from config.xml in the program's own folder.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// The program shows its toast unless the settings turn it off.
        /// </summary>
        public bool ShowToast = true;

        /// <summary>
        /// Reads &lt;Config&gt;&lt;ShowToast&gt;true&lt;/ShowToast&gt;&lt;/Config&gt;. A missing or
        /// unreadable file leaves the defaults, as the caller has no try/catch.
        /// </summary>
        public void LoadFromFile()
        {
            try
            {
                XElement root = XElement.Load(Path.Combine(AppContext.BaseDirectory, "config.xml"));
                ShowToast = (bool)root.Element("ShowToast");
            }
            catch (Exception)
            {
            }
        }
    }
}
