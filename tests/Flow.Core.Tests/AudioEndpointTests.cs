/*
 * Checks AudioEndpointRepository, PropertyChanger and the endpoint objects against five devices
 * written to the file that AudioSystem reads through FLOW_AUDIO_DEVICES. AudioSystem makes the
 * first active device of each flow the default for every role, so spk and mic start as defaults,
 * and tests that move a default or mute a device put it back. Work queued on the test thread's
 * dispatcher, such as the repository's default-change notifications, runs only while
 * RunDispatcherUntil pumps it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Flow.Core.Client;
using Flow.Core.Mediator;
using Xunit;

// The audio stand-in, the mediator, the branding type and the current directory are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flow.Core.Tests
{
    public class AudioEndpointTests
    {
        static AudioEndpointTests()
        {
            string path = Path.Combine(Path.GetTempPath(), "FlowTestAudioDevices.txt");
            File.WriteAllLines(path, new[]
            {
                "spk|Speakers (HD Audio)|render|active|analog|0.5|0.4",
                "hdmi|Monitor (HDMI Audio)|render|active|-|0.5|0.3",
                "usb|Headset (USB Audio)|render|active|usb1|0.5|0.2",
                "line|Line Out (HD Audio)|render|unplugged|analog|0.5|0",
                "mic|Microphone (HD Audio)|capture|active|analog|0.5|0.1",
            });
            // The variable must be set before anything touches AudioSystem, whose static
            // constructor reads the file once; this static constructor runs before the first test
            // of the class.
            Environment.SetEnvironmentVariable("FLOW_AUDIO_DEVICES", path);
        }

        private static AudioEndpoint Find(AudioEndpointRepository repository, string id)
        {
            // Single throws unless exactly one active endpoint has the id, so an unplugged or
            // duplicated id fails the test here.
            return repository.mActiveEndpointList.Single(e => e.Id == id);
        }

        private static void RunDispatcherUntil(Func<bool> done)
        {
            // A nested frame keeps this thread's dispatcher running queued work; every 10 ms the
            // timer ends the frame once done holds or 5 seconds have passed, so a condition that
            // never comes true fails the assert instead of hanging.
            var frame = new DispatcherFrame();
            DateTime deadline = DateTime.Now.AddSeconds(5);
            var poll = new DispatcherTimer(TimeSpan.FromMilliseconds(10), DispatcherPriority.Background,
                (s, e) => frame.Continue = !done() && DateTime.Now < deadline, Dispatcher.CurrentDispatcher);
            poll.Start();
            Dispatcher.PushFrame(frame);
            poll.Stop();
            Assert.True(done());
        }

        [Fact]
        public void GetEndpointListHoldsTheActiveEndpointsAndWithAllTheUnpluggedToo()
        {
            var repository = new AudioEndpointRepository();
            repository.GetEndpointList(false);
            Assert.Equal(new[] { "spk", "hdmi", "usb", "mic" }, repository.mActiveEndpointList.Select(e => e.Id));
            Assert.Empty(repository.mUnpluggedEndpointsList);

            AudioEndpoint speakers = Find(repository, "spk");
            Assert.True(speakers.IsAnalog && speakers.IsDefaultPlaybackComEp && speakers.IsDefaultPlaybackMulEp);
            Assert.False(speakers.IsDefaultCaptureComEp || speakers.IsDefaultCaptureMulEp);
            Assert.Equal("Speakers", speakers.ShortName);
            AudioEndpoint mic = Find(repository, "mic");
            Assert.True(mic.IsDefaultCaptureComEp && mic.IsDefaultCaptureMulEp);
            Assert.False(mic.IsDefaultPlaybackComEp || mic.IsDefaultPlaybackMulEp);
            Assert.False(Find(repository, "hdmi").IsDefaultPlaybackComEp || Find(repository, "hdmi").IsDefaultPlaybackMulEp);

            repository.GetEndpointList(true);
            // With all set, the list named for unplugged endpoints holds all five devices in file
            // order, while the active list still leaves out line.
            Assert.Equal(new[] { "spk", "hdmi", "usb", "line", "mic" }, repository.mUnpluggedEndpointsList.Select(e => e.Id));
            Assert.True(repository.mUnpluggedEndpointsList.Single(e => e.Id == "line").IsUnplugged);
            Assert.Equal(4, repository.mActiveEndpointList.Count);
        }

        [Fact]
        public void SetDefaultEndpointChangesTheDefaultFlagsAndNotifiesTheMediator()
        {
            object notified = null;
            AudioMediator.Instance.Register(Messages.WdmNotification, id => notified = id);
            var repository = new AudioEndpointRepository();
            var changer = new PropertyChanger();
            try
            {
                // "Set as default device", then "Set as default communication device".
                changer.SetDefaultEndpoint("hdmi", PropertyChanger.ERole.eCommunications);
                changer.SetDefaultEndpoint("hdmi", PropertyChanger.ERole.eMultimedia);
                changer.SetDefaultEndpoint("usb", PropertyChanger.ERole.eCommunications);
                // The render defaults are now spk for console (0), hdmi for multimedia (1) and usb
                // for communications (2); mic keeps the capture roles because SetDefault changes
                // only its device's own flow. The list is rebuilt so the checks read endpoints
                // made after the changes.
                repository.GetEndpointList(false);

                AudioEndpoint hdmi = Find(repository, "hdmi");
                Assert.True(hdmi.IsDefaultPlaybackMulEp && !hdmi.IsDefaultPlaybackComEp);
                AudioEndpoint usb = Find(repository, "usb");
                Assert.True(usb.IsDefaultPlaybackComEp && !usb.IsDefaultPlaybackMulEp);
                AudioEndpoint speakers = Find(repository, "spk");
                Assert.False(speakers.IsDefaultPlaybackComEp || speakers.IsDefaultPlaybackMulEp);
                Assert.True(Find(repository, "mic").IsDefaultCaptureComEp);

                // Each SetDefault queued a notification with its device id; they run in order, so
                // the last one leaves usb.
                RunDispatcherUntil(() => "usb".Equals(notified));
            }
            finally
            {
                // Puts spk back in both changed roles, so tests run after this one find it default
                // again.
                changer.SetDefaultEndpoint("spk", PropertyChanger.ERole.eCommunications);
                changer.SetDefaultEndpoint("spk", PropertyChanger.ERole.eMultimedia);
            }
        }

        [Fact]
        public void EndpointVolumeReachesTheDeviceAndMuteClickTogglesMuted()
        {
            var repository = new AudioEndpointRepository();
            repository.GetEndpointList(false);
            EndpointVolume volume = Find(repository, "hdmi").epVolume;
            int changes = 0;
            volume.ExternalVolumeChanged += (s, e) => changes++;

            // GetEndpointList makes new endpoints from the same AudioDevice objects, which
            // AudioSystem read once, so the rebuilt endpoint is expected to show this volume and
            // mute.
            volume.Volume = 0.25f;
            volume.btnMute_Click(null, EventArgs.Empty);
            repository.GetEndpointList(false);
            EndpointVolume rebuilt = Find(repository, "hdmi").epVolume;
            Assert.Equal(0.25f, rebuilt.Volume);
            Assert.True(rebuilt.Muted);

            // Unmuting through the old endpoint shows in the rebuilt one; three changes are
            // counted (the volume, the mute and the unmute), and hdmi ends unmuted at 0.25.
            volume.btnMute_Click(null, EventArgs.Empty);
            Assert.False(rebuilt.Muted);
            Assert.Equal(3, changes);
        }

        [Fact]
        public void EndpointTimerReportsThePeakAndMutingClearsTheMeter()
        {
            var repository = new AudioEndpointRepository();
            repository.GetEndpointList(false);
            AudioEndpoint speakers = Find(repository, "spk");
            speakers.imgProgress = "meter";
            float peak = -1;
            object cleared = null;
            speakers.UpdateEndpointUI += (object image, float value, ref int prev) => peak = value;
            speakers.ResetPeakImageWidth += image => cleared = image;
            speakers.timer.Start();
            try
            {
                // 0.4 is spk's peak in the file; parsed as a float it equals the 0.4f literal
                // exactly, so the comparison can succeed.
                RunDispatcherUntil(() => peak == 0.4f);
                speakers.epVolume.btnMute_Click(null, EventArgs.Empty);
                // Checked without pumping, because muting clears the meter at once; after that the
                // device reports a peak of 0 while muted.
                Assert.Equal("meter", cleared);
                RunDispatcherUntil(() => peak == 0);
            }
            finally
            {
                speakers.timer.Stop();
                speakers.epVolume.Muted = false;
            }
        }
    }
}
