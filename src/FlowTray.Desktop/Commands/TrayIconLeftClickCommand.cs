/*
 * Responds to a left-click on the tray icon by making the main window visible, running its
 * activation handler and logging the click.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Flow.Core;
using Flow.Core.Client;
using FlowTray;

namespace FlowTray.Commands
{
    /// <summary>
    /// Handles the execution.
    /// </summary>
    public class TrayIconLeftClickCommand : ICommand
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
            MainWindow.Instance.Visibility = Visibility.Visible;
            // The handler is called directly with a null sender and null arguments, so
            // Window_Activated must not depend on either.
            MainWindow.Instance.Window_Activated(null, null);
            FlowLog.Log("FlowTray.Commands.TrayIconSingleClickCommand", Severity.Debug, "Tray icon left-click event");
        }
    }
}
