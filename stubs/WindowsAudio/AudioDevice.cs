// Stand-in for the Windows audio endpoint system: one audio endpoint device as read from the devices file.
using System;

namespace WindowsAudio
{
    public enum DataFlow { Render, Capture }

    public class AudioDevice
    {
        private float volume;
        private bool muted;
        private float level;

        public AudioDevice(string id, string name, DataFlow flow, bool unplugged, string kind, float volume, float level)
        {
            Id = id;
            Name = name;
            Flow = flow;
            IsUnplugged = unplugged;
            IsAnalog = kind == "analog";
            IsUSB1 = kind == "usb1";
            this.volume = volume;
            this.level = level;
        }

        public event EventHandler VolumeChanged;

        public string Id { get; private set; }
        public string Name { get; private set; }
        public DataFlow Flow { get; private set; }
        public bool IsUnplugged { get; private set; }
        public bool IsAnalog { get; private set; }
        public bool IsUSB1 { get; private set; }

        public float Peak
        {
            get { return muted ? 0 : level; }
        }

        public float Volume
        {
            get { return volume; }
            set { if (volume != value) { volume = value; VolumeChanged?.Invoke(this, EventArgs.Empty); } }
        }

        public bool Muted
        {
            get { return muted; }
            set { if (muted != value) { muted = value; VolumeChanged?.Invoke(this, EventArgs.Empty); } }
        }
    }
}
