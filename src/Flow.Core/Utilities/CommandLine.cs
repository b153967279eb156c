/*
 * Parses startup switches into static flags. Building a CommandLine overwrites them, so the last
 * one built wins.
 */
using System;
using System.Linq;

namespace Flow.Core.Utilities
{
    /// <summary>
    /// The switches Flow was started with.
    /// </summary>
    public class CommandLine
    {
        public CommandLine(string[] args)
        {
            UninstallInProgress = Has(args, "/uninstall");
            LaunchSaOnStartup = Has(args, "/launchsa");
            ErrorRelaunch = Has(args, "/errorrelaunch");
        }

        /// <summary>
        /// The setters are private, so these flags change only when a CommandLine is constructed.
        /// </summary>
        public static bool UninstallInProgress { get; private set; }

        public static bool LaunchSaOnStartup { get; private set; }

        public static bool ErrorRelaunch { get; private set; }

        /// <summary>
        /// Another Flow runs in this session.
        /// </summary>
        public static bool FlowAlreadyOpen { get; set; }

        private static bool Has(string[] args, string name)
        {
            // A switch must match the whole argument, ignoring case. "/UNINSTALL" matches, but
            // "/uninstall:1" does not.
            return args.Any(arg => string.Equals(arg, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
