/*
 * Reads and changes the default audio endpoints through the Core Audio wrapper types: the playback
 * device's master volume and mute, and the capture device's mute. Each public method creates a new
 * MMDeviceEnumerator, asks it for the default endpoint in the multimedia role, reads or writes
 * that endpoint's AudioEndpointVolume, and returns true only when that access completed. A null
 * enumerator or device is logged as an error, exceptions are caught and logged, and false is
 * returned. Volume is exposed as an integer percentage mapped onto the 0.0–1.0 scalar. No device
 * state is held between calls, so the methods can be called in any order.
 */
namespace CoreAudioApi
{
    using Evritra.TELREVEX.Core.Logging;
    using System;
    using System.Diagnostics;

    public class MasterVolume
    {
        /// <summary>
        /// Upper clamp bound for SetVolumeLevel; with the percentage mapping, 100 corresponds to a
        /// scalar of 1.0.
        /// </summary>
        private int m_iMaxVolumeLevel = 100;
        /// <summary>
        /// Lower clamp bound, left at the default 0, so negative requests become a 0.0 scalar
        /// rather than a mute.
        /// </summary>
        private int m_iMinVolumeLevel;

        /// <summary>
        /// The ref argument is written only on success; on failure it keeps whatever the caller
        /// passed in, so check the return value before using it.
        /// </summary>
        public bool GetMicrophoneMuteStatus(ref bool bMicrophoneMute)
        {
            bool bResult = false;
            try
            {
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                if (enumerator != null)
                {
                    // eCapture selects the recording endpoint; the volume methods and playback
                    // mute use eRender instead.
                    MMDevice device = enumerator.GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eMultimedia);
                    if (device != null)
                    {
                        bMicrophoneMute = device.AudioEndpointVolume.Mute;
                        bResult = true;
                    }
                    else
                    {
                        CLog.writeError("device is null", this.methodName(), 0L, null, null);
                    }
                }
                else
                {
                    CLog.writeError("devEnum is null", this.methodName(), 0L, null, null);
                }
            }
            catch (Exception exception)
            {
                // Reached for any exception from the device calls; bResult is still false, so the
                // caller sees failure without the exception propagating.
                CLog.writeException("unhandled exception", this.methodName(), exception, 0L, null, null);
            }
            return bResult;
        }

        /// <summary>
        /// Reports the playback master volume as a percentage; like the other getters, iVolumeLevel
        /// is left untouched unless true is returned.
        /// </summary>
        public bool GetVolumeLevel(ref int iVolumeLevel)
        {
            bool bResult = false;
            try
            {
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                if (enumerator != null)
                {
                    MMDevice device = enumerator.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
                    if (device != null)
                    {
                        // The scalar is 0.0–1.0, and the int cast truncates toward zero, so a
                        // scalar of 0.456 gives 45, not 46.
                        iVolumeLevel = (int) (device.AudioEndpointVolume.MasterVolumeLevelScalar * 100f);
                        bResult = true;
                    }
                    else
                    {
                        CLog.writeError("device is null", this.methodName(), 0L, null, null);
                    }
                }
                else
                {
                    CLog.writeError("devEnum is null", this.methodName(), 0L, null, null);
                }
            }
            catch (Exception exception)
            {
                CLog.writeException("unhandled exception", this.methodName(), exception, 0L, null, null);
            }
            return bResult;
        }

        /// <summary>
        /// Same lookup as GetVolumeLevel but reads the playback mute flag, which is separate from
        /// the volume level.
        /// </summary>
        public bool GetVolumeMuteStatus(ref bool bVolumeMute)
        {
            bool bResult = false;
            try
            {
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                if (enumerator != null)
                {
                    MMDevice device = enumerator.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
                    if (device != null)
                    {
                        bVolumeMute = device.AudioEndpointVolume.Mute;
                        bResult = true;
                    }
                    else
                    {
                        CLog.writeError("device is null", this.methodName(), 0L, null, null);
                    }
                }
                else
                {
                    CLog.writeError("devEnum is null", this.methodName(), 0L, null, null);
                }
            }
            catch (Exception exception)
            {
                CLog.writeException("unhandled exception", this.methodName(), exception, 0L, null, null);
            }
            return bResult;
        }

        /// <summary>
        /// StackTrace(1) skips this method's own frame, so frame 0 is the method that called
        /// methodName; the log calls pass that name as their source.
        /// </summary>
        public string methodName()
        {
            return new StackTrace(1).GetFrame(0).GetMethod().Name;
        }

        /// <summary>
        /// true only means the Mute assignment on the capture endpoint completed without an
        /// exception.
        /// </summary>
        public bool SetMicrophoneMuteStatus(bool bMicrophoneMuteStatus)
        {
            bool bResult = false;
            try
            {
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                if (enumerator != null)
                {
                    MMDevice device = enumerator.GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eMultimedia);
                    if (device != null)
                    {
                        device.AudioEndpointVolume.Mute = bMicrophoneMuteStatus;
                        bResult = true;
                    }
                    else
                    {
                        CLog.writeError("device is null", this.methodName(), 0L, null, null);
                    }
                }
                else
                {
                    CLog.writeError("devEnum is null", this.methodName(), 0L, null, null);
                }
            }
            catch (Exception exception)
            {
                CLog.writeException("unhandled exception", this.methodName(), exception, 0L, null, null);
            }
            return bResult;
        }

        /// <summary>
        /// Clamps the request into the range set by the two fields, then converts it to the scalar.
        /// </summary>
        public bool SetVolumeLevel(int iTargetVolumeLevel)
        {
            bool bResult = false;
            try
            {
                // Clamping example: 150 becomes 100 here, and -20 becomes 0 in the next check,
                // before any device access.
                if (iTargetVolumeLevel > this.m_iMaxVolumeLevel)
                {
                    iTargetVolumeLevel = this.m_iMaxVolumeLevel;
                }
                if (iTargetVolumeLevel < this.m_iMinVolumeLevel)
                {
                    iTargetVolumeLevel = this.m_iMinVolumeLevel;
                }
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                if (enumerator != null)
                {
                    MMDevice device = enumerator.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
                    if (device != null)
                    {
                        // Dividing by the float 100f keeps the fraction: 45 becomes 0.45, whereas
                        // integer division 45 / 100 would give 0 and silence the device.
                        device.AudioEndpointVolume.MasterVolumeLevelScalar = iTargetVolumeLevel / 100f;
                        bResult = true;
                    }
                    else
                    {
                        CLog.writeError("device is null", this.methodName(), 0L, null, null);
                    }
                }
                else
                {
                    CLog.writeError("devEnum is null", this.methodName(), 0L, null, null);
                }
            }
            catch (Exception exception)
            {
                // Because clamping runs inside the try, the only work that can throw here is the
                // device access or the logging arguments; bResult stays false.
                CLog.writeException("unhandled exception", this.methodName(), exception, 0L, null, null);
            }
            return bResult;
        }

        /// <summary>
        /// Writes the playback mute flag on the default render endpoint; mute is set separately
        /// from the level that SetVolumeLevel writes.
        /// </summary>
        public bool SetVolumeMuteStatus(bool bVolumeMuteStatus)
        {
            bool bResult = false;
            try
            {
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                if (enumerator != null)
                {
                    MMDevice device = enumerator.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
                    if (device != null)
                    {
                        device.AudioEndpointVolume.Mute = bVolumeMuteStatus;
                        bResult = true;
                    }
                    else
                    {
                        CLog.writeError("device is null", this.methodName(), 0L, null, null);
                    }
                }
                else
                {
                    CLog.writeError("devEnum is null", this.methodName(), 0L, null, null);
                }
            }
            catch (Exception exception)
            {
                CLog.writeException("unhandled exception", this.methodName(), exception, 0L, null, null);
            }
            return bResult;
        }
    }
}
