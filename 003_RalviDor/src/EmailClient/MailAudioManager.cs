/*
 * Holds a list of audio handlers and one shared volume. It applies pause, stop, close or the
 * volume to every handler, or to every handler but one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using RalviDor.EmailClient;

#nullable disable
namespace RalviDor.EmailClient
{
  public class MailAudioManager
  {
    /// <summary>
    /// The methods below act on whatever handlers the list holds at call time.
    /// </summary>
    public List<AudioHandler> AudioHandlers = new List<AudioHandler>();
    /// <summary>
    /// 0.3 corresponds to 30 percent.
    /// </summary>
    private double _soundVolume = 0.3;

    public double SoundVolume
    {
      get => this._soundVolume;
      // Values are clamped to 0 through 1, so 1.5 becomes 1.0 and -0.2 becomes 0.0.
      set => this._soundVolume = Math.Min(Math.Max(value, 0.0), 1.0);
    }

    public double SoundVolumePercent
    {
      get => this.SoundVolume * 100.0;
      // The percentage is divided by 100 and then clamped, so 150 becomes 1.0.
      set => this.SoundVolume = value / 100.0;
    }

    public void PauseAllAudios()
    {
      this.AudioHandlers.ForEach((Action<AudioHandler>) (j => j.Pause()));
    }

    public void StopAllAudios()
    {
      this.AudioHandlers.ForEach((Action<AudioHandler>) (j => j.Stop()));
    }

    public void CloseAllAudios()
    {
      this.AudioHandlers.ForEach((Action<AudioHandler>) (j => j.Close()));
    }

    public void PauseAllOtherAudios(AudioHandler handler)
    {
      // FindAll copies the matching handlers first, and the action then runs on that copy.
      this.AudioHandlers.FindAll((Predicate<AudioHandler>) (j => j != handler)).ForEach((Action<AudioHandler>) (j => j.Pause()));
    }

    public void StopAllOtherAudios(AudioHandler handler)
    {
      this.AudioHandlers.FindAll((Predicate<AudioHandler>) (j => j != handler)).ForEach((Action<AudioHandler>) (j => j.Stop()));
    }

    public void CloseAllOtherAudios(AudioHandler handler)
    {
      this.AudioHandlers.FindAll((Predicate<AudioHandler>) (j => j != handler)).ForEach((Action<AudioHandler>) (j => j.Close()));
    }

    public void SetAllAudioVolumes()
    {
      // Pushes the current volume to each handler without changing it.
      this.AudioHandlers.ForEach((Action<AudioHandler>) (j => j.SetVolume(this.SoundVolume)));
    }

    /// <summary>
    /// The volume is clamped before it is sent out, so the handlers receive the stored value.
    /// </summary>
    public void SetAllAudioVolumes(double volume)
    {
      this.SoundVolume = volume;
      this.SetAllAudioVolumes();
    }
  }
}
