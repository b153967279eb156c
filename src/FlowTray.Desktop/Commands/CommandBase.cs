using System.Windows;
using System.Windows.Input;
using Flow.Core;
using FlowTray;
using FlowTray.Commands;

namespace FlowTray.Commands
{
    /// <summary>
    /// Provides the commands of the tray window
    /// </summary>
    public class CommandBase
    {
        /// <summary>
        /// Toggles the disconnected device list.
        /// </summary>
        private ICommand _closeWindow;
        public ICommand CloseWindow
        {
            // Created on first read and reused afterwards, so every binding to this property
            // shares one command instance.
            get { return _closeWindow ?? (_closeWindow = new ShowDisconnectedDevicesCommand()); }
        }

        /// <summary>
        /// Sets the selected device as default device.
        /// </summary>
        private ICommand _setDefaultDevice;
        public ICommand SetDefaultDevice
        {
            // Created on first read and cached, like the other command properties here.
            get { return _setDefaultDevice ?? (_setDefaultDevice = new SetDefaultDeviceCommand()); }
        }

        /// <summary>
        /// Sets the selected device as default communication device.
        /// </summary>
        private ICommand _setDefaultCommDevice;
        public ICommand SetDefaultCommDevice
        {
            get { return _setDefaultCommDevice ?? (_setDefaultCommDevice = new SetDefaultComDeviceCommand()); }
        }

        /// <summary>
        /// Shows disconnected device list in context menu
        /// </summary>
        private ICommand _showDisconnectedDevices;
        public ICommand ShowDisconnectedDevices
        {
            get { return _showDisconnectedDevices ?? (_showDisconnectedDevices = new ShowDisconnectedDevicesCommand()); }
        }

        /// <summary>
        /// Handles left-click event on tray icon
        /// </summary>
        private ICommand _trayIconLeftClick;
        public ICommand TrayIconLeftClick
        {
            get { return _trayIconLeftClick ?? (_trayIconLeftClick = new TrayIconLeftClickCommand()); }
        }

        /// <summary>
        /// Handles double-click event on tray icon
        /// </summary>
        private ICommand _trayIconDoubleClick;
        public ICommand TrayIconDoubleClick
        {
            get { return _trayIconDoubleClick ?? (_trayIconDoubleClick = new TrayIconDoubleClickCommand()); }
        }
    }
}
