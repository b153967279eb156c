/*
 * Gives direct access to a device's volume and mute state and re-raises the device's VolumeChanged
 * as ExternalVolumeChanged, with this object as the sender.
 */
using System;
using WindowsAudio;

namespace Flow.Core.Client
{
    /// <summary>
    /// The volume and mute of an endpoint.
    /// </summary>
    public class EndpointVolume
    {
        private readonly AudioDevice device;

        public EndpointVolume(AudioDevice device)
        {
            this.device = device;
            // Every device VolumeChanged is passed on with the device's event arguments.
            device.VolumeChanged += (sender, e) => ExternalVolumeChanged?.Invoke(this, e);
        }

        public event EventHandler ExternalVolumeChanged;

        public float Volume
        {
            get { return device.Volume; }
            set { device.Volume = value; }
        }

        public bool Muted
        {
            get { return device.Muted; }
            set { device.Muted = value; }
        }

        public void btnMute_Click(object sender, EventArgs e)
        {
            // The toggle reads the device's current state, so it stays correct after a mute made
            // outside this program.
            Muted = !Muted;
        }
    }
}
