// Stand-in for Windows' Core Audio device API (COM), a host these machines lack: one default
// render and one default capture endpoint, each keeping its own level and mute for the life of
// the process, shared by every enumerator as a machine's default devices are.
namespace CoreAudioApi
{
    using System.Runtime.InteropServices;

    public enum EDataFlow
    {
        eRender,
        eCapture
    }

    public enum ERole
    {
        eMultimedia
    }

    public class AudioEndpointVolume
    {
        public float MasterVolumeLevelScalar { get; set; }
        public bool Mute { get; set; }
    }

    public class MMDevice
    {
        public AudioEndpointVolume AudioEndpointVolume { get; } = new AudioEndpointVolume();
    }

    public class MMDeviceEnumerator
    {
        /// <summary>
        /// The default endpoints, indexed by EDataFlow; a null entry is a device that is not present.
        /// </summary>
        public static readonly MMDevice[] Endpoints = { new MMDevice(), new MMDevice() };

        public MMDevice GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role)
        {
            MMDevice device = Endpoints[(int) dataFlow];
            if (device == null)
            {
                throw new COMException("Element not found.", unchecked((int) 0x80070490));
            }
            return device;
        }
    }
}
