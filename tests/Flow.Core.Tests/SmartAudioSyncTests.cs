/*
 * Checks the state the program shares with SmartAudio and its own settings: a RegistryMonitor on a
 * fresh HKCU key, the user options DatabaseAccess keeps under the branding's key, the static
 * CommandLine switches, SmartAudioConfiguration's file and defaults, and SetLocale. Since that
 * state is static or per user, each test first sets what it reads.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Flow.Core.Localization;
using Flow.Core.Localization.LocalizableStrings;
using Flow.Core.Utilities;
using Microsoft.Win32;
using Xunit;

namespace Flow.Core.Tests
{
    public class SmartAudioSyncTests
    {
        [Fact]
        public void RegistryMonitorRaisesTheValueWrittenAfterStart()
        {
            // A new key on each run leaves the value missing, so ReadInt32 is expected to return
            // false and keep the ref value at 7.
            string key = @"SOFTWARE\Flow\Tests\" + Guid.NewGuid();
            int value = 7;
            Assert.False(RegistryUtils.ReadInt32(RegistryHive.CurrentUser, key, "UtilStatus", ref value));
            Assert.Equal(7, value);

            // Written before Start, so ShowGui (1) is the first reading and only the later
            // ReloadFollower (4) is reported.
            RegistryUtils.WriteInt32(RegistryHive.CurrentUser, key, "UtilStatus", (int)GlobalDefinitions.UtilValues.ShowGui);
            var monitor = new RegistryMonitor<int>(RegistryHive.CurrentUser, key, "UtilStatus", 0);
            // The event arrives on a timer thread; the blocking collection hands the value over,
            // and TryTake waits up to 5 s, about 16 polls.
            var changes = new BlockingCollection<int>();
            monitor.RegistryKeyChangedEvent += (s, e) => changes.Add(((RegistryMonitor<int>.RegistryValueEventArgs)e).valueAfter);
            monitor.Start();
            RegistryUtils.WriteInt32(RegistryHive.CurrentUser, key, "UtilStatus", (int)GlobalDefinitions.UtilValues.ReloadFollower);

            Assert.True(changes.TryTake(out value, 5000));
            Assert.Equal((int)GlobalDefinitions.UtilValues.ReloadFollower, value);
            Registry.CurrentUser.DeleteSubKeyTree(key);
        }

        [Fact]
        public void DatabaseAccessKeepsTheOptionsAndReadsThemAgain()
        {
            SharedUtils.BrandingType = 1;
            const string key = @"SOFTWARE\Flow\Branding1\UserOptions";
            // With false, a missing key raises no exception, so the test starts from the defaults
            // either way.
            Registry.CurrentUser.DeleteSubKeyTree(key, false);

            var first = new DatabaseAccess();
            Assert.False(first.FollowSkypeLync);
            Assert.True(first.ShowHelperAdd);
            first.FollowSkypeLync = true;
            first.ShowHelperAdd = false;
            var next = new DatabaseAccess();
            Assert.True(next.FollowSkypeLync);
            Assert.False(next.ShowHelperAdd);

            // SmartAudio changes the option, then asks for ReloadFollower.
            RegistryUtils.WriteInt32(RegistryHive.CurrentUser, key, "FollowSkypeLync", 0);
            // first keeps its stored value until ReadUserOptions reads the registry again.
            Assert.True(first.FollowSkypeLync);
            first.ReadUserOptions();
            Assert.False(first.FollowSkypeLync);
        }

        [Fact]
        public void CommandLineSetsEachSwitchOnlyWhenGiven()
        {
            new CommandLine(new[] { "Flow.exe", "/UNINSTALL" });
            Assert.True(CommandLine.UninstallInProgress);
            Assert.False(CommandLine.LaunchSaOnStartup || CommandLine.ErrorRelaunch);

            // A second parse without /UNINSTALL is expected to clear that switch, so each call
            // sets every switch afresh.
            new CommandLine(new[] { "Flow.exe", "/launchsa", "/ErrorRelaunch" });
            Assert.False(CommandLine.UninstallInProgress);
            Assert.True(CommandLine.LaunchSaOnStartup && CommandLine.ErrorRelaunch);
        }

        [Fact]
        public void CreateConfigurationReadsTheFileElseTakesTheDefaults()
        {
            string saved = Environment.CurrentDirectory;
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                // An empty folder as the current directory holds no SmartAudioConfiguration.xml,
                // so the defaults apply.
                Environment.CurrentDirectory = folder;
                SmartAudioConfiguration.CreateConfiguration();
                Assert.False(SmartAudioConfiguration.Instance.DesktopGuiEnabled || SmartAudioConfiguration.Instance.SliceGuiEnabled);
                Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "SmartAudio"), SmartAudioConfiguration.SmartAudioFolder);

                // Written by relative path into the current directory, where CreateConfiguration
                // is expected to look.
                File.WriteAllText("SmartAudioConfiguration.xml", @"<SmartAudioConfiguration><SmartAudioFolder>D:\SA</SmartAudioFolder>
                    <DesktopGuiEnabled>false</DesktopGuiEnabled><SliceGuiEnabled>true</SliceGuiEnabled></SmartAudioConfiguration>");
                SmartAudioConfiguration.CreateConfiguration();
                Assert.False(SmartAudioConfiguration.Instance.DesktopGuiEnabled);
                Assert.True(SmartAudioConfiguration.Instance.SliceGuiEnabled);
                Assert.Equal(@"D:\SA", SmartAudioConfiguration.SmartAudioFolder);
            }
            finally
            {
                // Restored first, because Windows will not delete a folder that is the process's
                // current directory.
                Environment.CurrentDirectory = saved;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SetLocaleSetsTheBrandingTypeAndTheModeNames()
        {
            // Cleared first so the assert shows that SetLocale wrote 1; the mode names are
            // expected in English even under fr-FR.
            SharedUtils.BrandingType = 0;
            new SetLocalization().SetLocale("fr-FR", 1);
            Assert.Equal(1, SharedUtils.BrandingType);
            Assert.Equal(new[] { "Music", "Voice", "Movie" }, new[] { NamedStrings.SA_MusicMode, NamedStrings.SA_VoiceMode, NamedStrings.SA_MovieMode });
        }
    }
}
