/*
 * Flips the main window's mode between connected-only and all endpoints, then calls
 * ResetEndpointList.
 */
using System;
using System.Windows.Input;
using Flow.Core;
using Flow.Core.Client;

namespace FlowTray.Commands
{
    /// <summary>
    /// Handles the execution.
    /// </summary>
    public class ShowDisconnectedDevicesCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// No Event implementation
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public void Execute(object parameter)
        {
            // Connected becomes All; All, or any other value, becomes Connected, so repeated calls
            // alternate.
            MainWindow.Instance.mCurrentMode = (MainWindow.Instance.mCurrentMode == (int)MainWindow.EMode.Connected)
    ? (int)MainWindow.EMode.All
    : (int)MainWindow.EMode.Connected;

            // Called only after the new mode is stored.
            MainWindow.Instance.ResetEndpointList();
        }
    }
}
