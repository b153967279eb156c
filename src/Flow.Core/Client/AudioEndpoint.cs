/*
 * Wraps one audio device for the endpoint list: it records at construction whether the device is a
 * default endpoint, keeps an EndpointVolume for it, and drives a peak meter. A 100 ms timer passes
 * the device's peak, the opaque imgProgress and a stored previous value to UpdateEndpointUI. A
 * change to muted raises ResetPeakImageWidth.
 */
using System;
using System.Windows.Threading;
using WindowsAudio;

namespace Flow.Core.Client
{
    /// <summary>
    /// The ref parameter lets the handler keep a value, such as the last peak, in prevPeak from one
    /// tick to the next.
    /// </summary>
    public delegate void UpdateEndpointUIHandler(object imgProgress, float peak, ref int prev);

    public delegate void ResetPeakImageWidthHandler(object imgProgress);

    /// <summary>
    /// One audio endpoint of the list, with its volume and its peak meter timer.
    /// </summary>
    public class AudioEndpoint
    {
        private readonly AudioDevice device;
        private int prevPeak;

        public AudioEndpoint(AudioDevice device)
        {
            this.device = device;
            bool capture = device.Flow == DataFlow.Capture;
            // Each check is against the default of the device's own flow. A capture device that is
            // the communications default but not the multimedia default sets only
            // IsDefaultCaptureComEp. These flags are not updated after construction.
            bool communications = AudioSystem.GetDefault(device.Flow, (int)PropertyChanger.ERole.eCommunications) == device;
            bool multimedia = AudioSystem.GetDefault(device.Flow, (int)PropertyChanger.ERole.eMultimedia) == device;
            IsDefaultPlaybackComEp = communications && !capture;
            IsDefaultPlaybackMulEp = multimedia && !capture;
            IsDefaultCaptureComEp = communications && capture;
            IsDefaultCaptureMulEp = multimedia && capture;

            epVolume = new EndpointVolume(device);
            // The last seen mute state, held by the closure, so the reset fires only when the
            // device goes from unmuted to muted, not on every volume change while muted.
            bool muted = device.Muted;
            device.VolumeChanged += (sender, e) =>
            {
                if (device.Muted && !muted)
                {
                    ResetPeakImageWidth?.Invoke(imgProgress);
                }
                muted = device.Muted;
            };

            // A new DispatcherTimer is created stopped and ticks on the thread that built it, so
            // the owner must call Start.
            timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            timer.Tick += (sender, e) => UpdateEndpointUI?.Invoke(imgProgress, device.Peak, ref prevPeak);
        }

        public event UpdateEndpointUIHandler UpdateEndpointUI;

        public event ResetPeakImageWidthHandler ResetPeakImageWidth;

        public string Id { get { return device.Id; } }
        public string Name { get { return device.Name; } }
        public bool IsAnalog { get { return device.IsAnalog; } }
        public bool IsUSB1 { get { return device.IsUSB1; } }
        public bool IsUnplugged { get { return device.IsUnplugged; } }
        public bool IsDefaultPlaybackComEp { get; private set; }
        public bool IsDefaultPlaybackMulEp { get; private set; }
        public bool IsDefaultCaptureComEp { get; private set; }
        public bool IsDefaultCaptureMulEp { get; private set; }

        /// <summary>
        /// The name before " (": "Speakers (HD Audio)" gives "Speakers".
        /// </summary>
        public string ShortName
        {
            get
            {
                // An ordinal search. A name that starts with " (" gives an empty string.
                int end = Name.IndexOf(" (", StringComparison.Ordinal);
                return end < 0 ? Name : Name.Substring(0, end);
            }
        }

        public object imgProgress;
        public EndpointVolume epVolume;
        public DispatcherTimer timer;
    }
}
