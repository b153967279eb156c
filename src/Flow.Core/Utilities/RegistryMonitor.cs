/*
 * Watches one registry value by reading it every 300 ms on a thread-pool timer and raising
 * RegistryKeyChangedEvent with the new value whenever a read differs from the last one. Start
 * takes the first reading, so only later changes are reported.
 */
using System;
using System.Threading;
using Microsoft.Win32;

namespace Flow.Core.Utilities
{
    /// <summary>
    /// Polls a registry value and raises RegistryKeyChangedEvent when it changes.
    /// </summary>
    public class RegistryMonitor<T>
    {
        private const int PollMilliseconds = 300;

        public string RegistryValueName;
        private readonly RegistryHive hive;
        private readonly string key;
        private readonly T defaultValue;
        private T lastValue;
        private Timer timer;

        public RegistryMonitor(RegistryHive hive, string key, string valueName, T defaultValue)
        {
            this.hive = hive;
            this.key = key;
            this.RegistryValueName = valueName;
            this.defaultValue = defaultValue;
        }

        public event EventHandler RegistryKeyChangedEvent;

        public void Start()
        {
            lastValue = Read();
            timer = new Timer(Poll, null, PollMilliseconds, PollMilliseconds);
        }

        private T Read()
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey subKey = baseKey.OpenSubKey(key))
            {
                object value = subKey?.GetValue(RegistryValueName);
                // A missing key or value reads as defaultValue; a stored value is converted to T,
                // so a DWORD read into an int passes through unchanged.
                return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T));
            }
        }

        private void Poll(object state)
        {
            T value = Read();
            if (!Equals(value, lastValue))
            {
                lastValue = value;
                // Raised on the timer's thread-pool thread, not on the thread that called Start.
                RegistryKeyChangedEvent?.Invoke(this, new RegistryValueEventArgs { valueAfter = value });
            }
        }

        public class RegistryValueEventArgs : EventArgs
        {
            public T valueAfter;
        }
    }
}
