/*
 * Caches two user options read from the current user's registry. The first getter call loads them,
 * and setters write through to the registry at once.
 */
using Flow.Core.Utilities;
using Microsoft.Win32;

namespace Flow.Core
{
    /// <summary>
    /// The user's options, kept in HKCU under a key of the branding type.
    /// </summary>
    public class DatabaseAccess
    {
        private bool loaded;
        private bool followSkypeLync;
        private bool showHelperAdd;

        private static string Key
        {
            // The branding type is read on each access. For example, branding 3 gives
            // SOFTWARE\Flow\Branding3\UserOptions. Values already cached are not reread when it
            // changes.
            get { return @"SOFTWARE\Flow\Branding" + SharedUtils.BrandingType + @"\UserOptions"; }
        }

        public bool FollowSkypeLync
        {
            get { Load(); return followSkypeLync; }
            set { followSkypeLync = value; RegistryUtils.WriteInt32(RegistryHive.CurrentUser, Key, "FollowSkypeLync", value ? 1 : 0); }
        }

        public bool ShowHelperAdd
        {
            get { Load(); return showHelperAdd; }
            set { showHelperAdd = value; RegistryUtils.WriteInt32(RegistryHive.CurrentUser, Key, "ShowHelperAdd", value ? 1 : 0); }
        }

        /// <summary>
        /// Reads the options again from the store.
        /// </summary>
        public void ReadUserOptions()
        {
            // ReadInt32 leaves these values alone when the key or value is missing, so
            // FollowSkypeLync defaults to false and ShowHelperAdd defaults to true.
            int follow = 0;
            int showHelper = 1;
            RegistryUtils.ReadInt32(RegistryHive.CurrentUser, Key, "FollowSkypeLync", ref follow);
            RegistryUtils.ReadInt32(RegistryHive.CurrentUser, Key, "ShowHelperAdd", ref showHelper);
            // Any nonzero DWORD counts as true.
            followSkypeLync = follow != 0;
            showHelperAdd = showHelper != 0;
            loaded = true;
        }

        private void Load()
        {
            if (!loaded)
            {
                ReadUserOptions();
            }
        }
    }
}
