/*
 * Drives MasterVolume from the command line: the first argument is parsed as the speaker level,
 * then each setter and getter is called in turn and its boolean result printed. Getters hand back
 * their value through a ref parameter, so the level or mute printed on a line is whatever that
 * call left in iLevel or bMute.
 */
namespace CoreAudioApi
{
    using System;

    /// <summary>
    /// Usage: Example.exe LEVEL. Sets the speaker level, reads it back, mutes and unmutes the
    /// speaker and mutes the microphone, printing each call's result.
    /// </summary>
    public static class Example
    {
        public static void Main(string[] args)
        {
            MasterVolume volume = new MasterVolume();
            // These starting values are printed unchanged if a getter fails without writing its
            // ref argument, so a value only means something when the result before it is True.
            int iLevel = -1;
            bool bMute = false;
            // With no argument, args[0] throws IndexOutOfRangeException, and a non-numeric one
            // makes int.Parse throw FormatException, both before any device call.
            Console.WriteLine("SetVolumeLevel(" + args[0] + "): " + volume.SetVolumeLevel(int.Parse(args[0])));
            Console.WriteLine("GetVolumeLevel: " + volume.GetVolumeLevel(ref iLevel) + ", level " + iLevel);
            Console.WriteLine("SetVolumeMuteStatus(true): " + volume.SetVolumeMuteStatus(true));
            Console.WriteLine("GetVolumeMuteStatus: " + volume.GetVolumeMuteStatus(ref bMute) + ", mute " + bMute);
            // The level is read again after muting to show whether muting changes it.
            Console.WriteLine("GetVolumeLevel: " + volume.GetVolumeLevel(ref iLevel) + ", level " + iLevel);
            Console.WriteLine("SetVolumeMuteStatus(false): " + volume.SetVolumeMuteStatus(false));
            Console.WriteLine("GetVolumeMuteStatus: " + volume.GetVolumeMuteStatus(ref bMute) + ", mute " + bMute);
            Console.WriteLine("SetMicrophoneMuteStatus(true): " + volume.SetMicrophoneMuteStatus(true));
            Console.WriteLine("GetMicrophoneMuteStatus: " + volume.GetMicrophoneMuteStatus(ref bMute) + ", mute " + bMute);
        }
    }
}
