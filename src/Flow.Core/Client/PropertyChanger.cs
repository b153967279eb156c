using WindowsAudio;

namespace Flow.Core.Client
{
    /// <summary>
    /// Changes the audio system's default devices.
    /// </summary>
    public class PropertyChanger
    {
        /// <summary>
        /// The roles as Windows numbers them.
        /// </summary>
        public enum ERole { eConsole, eMultimedia, eCommunications }

        public void SetDefaultEndpoint(string id, ERole role)
        {
            AudioSystem.SetDefault(id, (int)role);
        }
    }
}
