using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Flow.Core.Mediator;
using WindowsAudio;

namespace Flow.Core.Client
{
    /// <summary>
    /// The lists of audio endpoints.
    /// </summary>
    public class AudioEndpointRepository
    {
        public List<AudioEndpoint> mActiveEndpointList = new List<AudioEndpoint>();
        public List<AudioEndpoint> mUnpluggedEndpointsList = new List<AudioEndpoint>();
        public List<AudioEndpoint> mCurrentEndpointList = new List<AudioEndpoint>();

        public AudioEndpointRepository()
        {
            // Windows reports device changes on a thread of its own: hand them to this thread once its current work is done.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            AudioSystem.DefaultChanged += (sender, e) => dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                AudioMediator.Instance.NotifyColleagues(Messages.WdmNotification, ((AudioDevice)sender).Id)));
        }

        /// <summary>
        /// Rebuilds the active list and, with all, the list of every endpoint, unplugged included.
        /// </summary>
        public void GetEndpointList(bool all)
        {
            foreach (AudioEndpoint endpoint in mActiveEndpointList.Concat(mUnpluggedEndpointsList))
            {
                endpoint.timer.Stop();
            }

            List<AudioEndpoint> endpoints = AudioSystem.Devices.Where(d => all || !d.IsUnplugged).Select(d => new AudioEndpoint(d)).ToList();
            mActiveEndpointList = endpoints.Where(e => !e.IsUnplugged).ToList();
            mUnpluggedEndpointsList = all ? endpoints : new List<AudioEndpoint>();
        }
    }
}
