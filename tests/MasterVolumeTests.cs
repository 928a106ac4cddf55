/*
 * xUnit tests of MasterVolume against the default endpoints held in the static
 * MMDeviceEnumerator.Endpoints array. Tests set the speaker's AudioEndpointVolume directly or
 * through MasterVolume, then check what the getters return. Because Endpoints is static, level and
 * mute carry over between tests in one process, so each test first sets whatever it relies on. The
 * missing-endpoint test takes the capture device out and puts it back in finally.
 */
namespace CoreAudioApi.Tests
{
    using System;
    using System.IO;
    using Xunit;

    public class MasterVolumeTests
    {
        /// <summary>
        /// xUnit builds a new test class instance per test, so each test gets its own MasterVolume,
        /// though the endpoints behind it are shared.
        /// </summary>
        private readonly MasterVolume volume = new MasterVolume();

        /// <summary>
        /// Looks the endpoint up on every read, so a swap in Endpoints is seen at once.
        /// </summary>
        private static AudioEndpointVolume Speaker
        {
            get { return MMDeviceEnumerator.Endpoints[(int) EDataFlow.eRender].AudioEndpointVolume; }
        }

        [Fact]
        public void GetVolumeLevelTruncatesTheScalar()
        {
            // 0.499 as a percentage is 49.9; expecting 49 shows the level is truncated, not
            // rounded.
            Speaker.MasterVolumeLevelScalar = 0.499f;
            int iLevel = -1;
            Assert.True(this.volume.GetVolumeLevel(ref iLevel));
            Assert.Equal(49, iLevel);
        }

        [Fact]
        public void SetVolumeLevelWritesAndClamps()
        {
            int iLevel = -1;
            Assert.True(this.volume.SetVolumeLevel(37));
            Assert.True(this.volume.GetVolumeLevel(ref iLevel));
            Assert.Equal(37, iLevel);
            // 150 and -5 lie outside 0..100; the expected scalars 1 and 0 show the input is
            // clamped.
            Assert.True(this.volume.SetVolumeLevel(150));
            Assert.Equal(1f, Speaker.MasterVolumeLevelScalar);
            Assert.True(this.volume.SetVolumeLevel(-5));
            Assert.Equal(0f, Speaker.MasterVolumeLevelScalar);
        }

        [Fact]
        public void SpeakerMuteKeepsTheLevel()
        {
            int iLevel = -1;
            bool bMute = false;
            // Set to 60 first so the level read after muting can be compared.
            this.volume.SetVolumeLevel(60);
            Assert.True(this.volume.SetVolumeMuteStatus(true));
            Assert.True(this.volume.GetVolumeMuteStatus(ref bMute));
            Assert.True(bMute);
            this.volume.GetVolumeLevel(ref iLevel);
            Assert.Equal(60, iLevel);
            Assert.True(this.volume.SetVolumeMuteStatus(false));
            Assert.True(this.volume.GetVolumeMuteStatus(ref bMute));
            Assert.False(bMute);
        }

        [Fact]
        public void MicrophoneMuteIsApartFromTheSpeaker()
        {
            bool bMute = false;
            // Unmutes the speaker first, since another test may have left it muted, so the last
            // assertion shows the microphone mute did not reach it.
            this.volume.SetVolumeMuteStatus(false);
            Assert.True(this.volume.SetMicrophoneMuteStatus(true));
            Assert.True(this.volume.GetMicrophoneMuteStatus(ref bMute));
            Assert.True(bMute);
            this.volume.GetVolumeMuteStatus(ref bMute);
            Assert.False(bMute);
        }

        [Fact]
        public void MissingEndpointReturnsFalseAndLogs()
        {
            // Both are kept to restore in finally; otherwise later tests would see no microphone
            // and log into this StringWriter.
            MMDevice capture = MMDeviceEnumerator.Endpoints[(int) EDataFlow.eCapture];
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            MMDeviceEnumerator.Endpoints[(int) EDataFlow.eCapture] = null;
            Console.SetError(log);
            try
            {
                // Starts true so the assertion after the failed call shows the ref argument was
                // left unchanged.
                bool bMute = true;
                Assert.False(this.volume.GetMicrophoneMuteStatus(ref bMute));
                Assert.True(bMute);
                Assert.Contains("GetMicrophoneMuteStatus", log.ToString());
            }
            finally
            {
                Console.SetError(error);
                MMDeviceEnumerator.Endpoints[(int) EDataFlow.eCapture] = capture;
            }
        }
    }
}
