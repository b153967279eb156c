/*
 * Hooks the main window to two static SystemEvents, display-settings change and session switch,
 * and handles both the same way: each queues work on the application dispatcher that waits 500 ms,
 * calls GetIcon with -1 cast to IconStates, and logs which event caused it.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Flow.Core;
using Microsoft.Win32;
using Action = System.Action;

namespace FlowTray
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Each call adds both handlers again, so calling it twice queues two refreshes per event.
        /// </summary>
        public void InitDeviceNotifications()
        {
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
        }

        /// <summary>
        /// Handles monitor changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // BeginInvoke returns at once; the work runs later on the dispatcher's thread at
            // Background priority, behind queued work of higher priority.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                Thread.Sleep(500);
                FlowTray.MainWindow.Instance.GetIcon((GlobalDefinitions.IconStates)(-1));
                FlowLog.Log("FlowTray.Notifications.SystemEvents_DisplaySettingsChanged", Severity.Debug, "Refresh icon for display change");
            }));
        }


        /// <summary>
        /// Session switch event callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // Same wait and icon refresh as the display-settings handler.
                Thread.Sleep(500);
                FlowTray.MainWindow.Instance.GetIcon((GlobalDefinitions.IconStates)(-1));
                FlowLog.Log("FlowTray.Notifications.SystemEvents_SessionSwitch", Severity.Debug, "Refresh icon for session switch");
            }));
        }

    }
}
