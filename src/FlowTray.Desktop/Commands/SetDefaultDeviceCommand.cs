/*
 * Makes the selected endpoint the default for both the communications and multimedia roles,
 * through two calls on one PropertyChanger, then calls ResetEndpointList.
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
    public class SetDefaultDeviceCommand : ICommand
    {
        /// <summary>
        /// Always true; the empty CanExecuteChanged accessors drop any handler that subscribes.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// No Event implementation
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        /// <summary>
        /// The selection is read once, so both roles are set for the same endpoint.
        /// </summary>
        public void Execute(object parameter)
        {
            if (MainWindow.Instance.lvEndpoints.SelectedIndex != -1)
            {
                AudioEndpoint endpoint = MainWindow.Instance.mEndpoints.mCurrentEndpointList[MainWindow.Instance.lvEndpoints.SelectedIndex];
                FlowLog.Log("FlowTray.Commands.SetDefaultDeviceCommand", Severity.Debug, "Endpoint ID=" + endpoint.Id);
                FlowLog.Log("FlowTray.Commands.SetDefaultDeviceCommand", Severity.Debug, "Endpoint Name=" + endpoint.Name);

                PropertyChanger pc = new PropertyChanger();
                // Communications is set first, then multimedia; ResetEndpointList runs only after
                // both requests.
                pc.SetDefaultEndpoint(endpoint.Id, PropertyChanger.ERole.eCommunications);
                pc.SetDefaultEndpoint(endpoint.Id, PropertyChanger.ERole.eMultimedia);
                MainWindow.Instance.ResetEndpointList();
            }
        }
    }
}
