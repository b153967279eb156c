/*
 * Holds SmartAudio settings in a static Instance. CreateConfiguration must run first: it sets
 * defaults and overrides them from an XML file when one exists.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Flow.Core
{
    /// <summary>
    /// The SmartAudio configuration, read from SmartAudioConfiguration.xml in the current directory.
    /// </summary>
    public class SmartAudioConfiguration
    {
        public static SmartAudioConfiguration Instance { get; private set; }

        public static string SmartAudioFolder { get; private set; }

        public bool DesktopGuiEnabled { get; private set; }

        public bool SliceGuiEnabled { get; private set; }

        public static void CreateConfiguration()
        {
            Instance = new SmartAudioConfiguration();
            // The default folder is Program Files\SmartAudio. An element in the file can override
            // it.
            SmartAudioFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "SmartAudio");
            // The relative path resolves against the process's current directory, not the
            // program's folder.
            if (File.Exists("SmartAudioConfiguration.xml"))
            {
                XElement root = XDocument.Load("SmartAudioConfiguration.xml").Root;
                // A missing element casts to null and gives false. Element text that is not a
                // valid boolean throws FormatException.
                Instance.DesktopGuiEnabled = (bool?)root.Element("DesktopGuiEnabled") ?? false;
                Instance.SliceGuiEnabled = (bool?)root.Element("SliceGuiEnabled") ?? false;
                SmartAudioFolder = (string)root.Element("SmartAudioFolder") ?? SmartAudioFolder;
            }
        }
    }
}
