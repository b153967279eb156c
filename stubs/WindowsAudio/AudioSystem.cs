// Stand-in for the Windows audio endpoint system: the devices and the default device of each data flow and role.
// Devices are read once from the file named by FLOW_AUDIO_DEVICES, else AudioDevices.txt beside the program, one a line:
// id|name|render or capture|active or unplugged|analog, usb1 or -|volume|peak
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WindowsAudio
{
    public static class AudioSystem
    {
        /// <summary>
        /// Defaults by data flow and role (console 0, multimedia 1, communications 2).
        /// </summary>
        private static readonly AudioDevice[,] defaults = new AudioDevice[2, 3];

        static AudioSystem()
        {
            string path = Environment.GetEnvironmentVariable("FLOW_AUDIO_DEVICES")
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AudioDevices.txt");
            Devices = File.ReadAllLines(path)
                .Where(line => line.Trim().Length > 0)
                .Select(line => line.Split('|'))
                .Select(f => new AudioDevice(f[0], f[1], f[2] == "capture" ? DataFlow.Capture : DataFlow.Render, f[3] == "unplugged", f[4],
                    float.Parse(f[5], CultureInfo.InvariantCulture), float.Parse(f[6], CultureInfo.InvariantCulture)))
                .ToList();
            foreach (AudioDevice device in Devices.Where(d => !d.IsUnplugged).GroupBy(d => d.Flow).Select(g => g.First()))
            {
                for (int role = 0; role < 3; role++)
                {
                    defaults[(int)device.Flow, role] = device;
                }
            }
        }

        /// <summary>
        /// Raised with the new default device as sender.
        /// </summary>
        public static event EventHandler DefaultChanged;

        public static List<AudioDevice> Devices { get; private set; }

        public static AudioDevice GetDefault(DataFlow flow, int role)
        {
            return defaults[(int)flow, role];
        }

        public static void SetDefault(string id, int role)
        {
            AudioDevice device = Devices.First(d => d.Id == id);
            defaults[(int)device.Flow, role] = device;
            DefaultChanged?.Invoke(device, EventArgs.Empty);
        }
    }
}
