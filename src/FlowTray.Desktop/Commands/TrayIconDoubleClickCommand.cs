/*
 * Responds to a double-click on the tray icon by calling OpenSmartAudioGui on the main window and
 * logging the event.
 */
using System;
using System.Windows.Input;
using Flow.Core;

namespace FlowTray.Commands
{
    /// <summary>
    /// Handles the execution.
    /// </summary>
    public class TrayIconDoubleClickCommand : ICommand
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
            // The log entry is written only after OpenSmartAudioGui returns; if it throws, nothing
            // is logged.
            MainWindow.Instance.OpenSmartAudioGui();
            FlowLog.Log("FlowTray.Commands.TrayIconDoubleClickCommand", Severity.Debug, "Tray icon double-click event");
        }
    }
}
