/*
 * Shows one attachment from one of three sources: a received IAttachment, a DraftAttachment, or a
 * saved AttachmentInfo. Setup chooses between a generic view with open and download actions and an
 * inline sound player. The player path first saves the file via SaveFileIfNecessary.
 * LoadSoundIfNecessary then creates one AudioHandler, registers it with the shared AudioManager
 * and wires a 40 ms DispatcherTimer that keeps the position slider in step. The
 * _sliderManualChange flag separates slider writes made by code from user drags, and unloading
 * closes the handler and removes it from the manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace RalviDor.EmailClient
{
  public partial class AttachmentObject : UserControl
  {

    /// <summary>
    /// Created lazily by LoadSoundIfNecessary and closed and unregistered in UserControl_Unloaded.
    /// </summary>
    private AudioHandler _audioHandler;
    private DispatcherTimer _audioTimer;
    /// <summary>
    /// True only while code assigns a slider value, so the ValueChanged handlers ignore that
    /// assignment instead of seeking or changing volumes.
    /// </summary>
    private bool _sliderManualChange;
    /// <summary>
    /// Once a duration has been shown, later Loaded events skip recomputing it.
    /// </summary>
    private bool _audioLengthSet;



    public MailTab AssignedTab { get; private set; }

    public IAttachment Attachment { get; private set; }

    public DraftAttachment DraftAttachment { get; private set; }

    public AttachmentInfo AttachmentInfo { get; private set; }

    /// <summary>
    /// Called with this control when the delete button is clicked; a received attachment never sets
    /// it and hides that button.
    /// </summary>
    public Action<AttachmentObject> Deleted { get; set; }



    public AttachmentObject()
    {

      InitializeComponent();
    }

    public AttachmentObject(MailTab tab, IAttachment attachment)
    {

      InitializeComponent();

      AssignedTab = tab;
      Attachment = attachment;

      // Null when no saved copy is cached yet; SaveFileIfNecessary looks it up again and saves on
      // demand.
      AttachmentInfo = MailManager.FileManager.AttachmentInfos.Find(j => j.Equals(Attachment));

      // An unknown size leaves the description empty.
      string size = Attachment.Size == null ? string.Empty : MathD.FormatSizeText(Attachment.Size.Value);

      Setup(attachment.DisplayName, size, attachment.DisplayName);

      ButtonDelete.Visibility = Visibility.Collapsed;
    }

    public AttachmentObject(MailTab tab, DraftAttachment attachment, Action<AttachmentObject> deleted = null)
    {

      InitializeComponent();

      AssignedTab = tab;
      DraftAttachment = attachment;

      AttachmentInfo = MailManager.FileManager.AttachmentInfos.Find(j => j.Equals((IFileInfo)DraftAttachment));

      string size = DraftAttachment.Size == null ? string.Empty : MathD.FormatSizeText(DraftAttachment.Size.Value);

      Deleted = deleted;

      Setup(attachment.DisplayName, size, attachment.FilePath);

      ButtonDropdown.Visibility = Visibility.Collapsed;
    }

    public AttachmentObject(MailTab tab, AttachmentInfo attachment, Action<AttachmentObject> deleted = null)
    {

      InitializeComponent();

      AssignedTab = tab;
      AttachmentInfo = attachment;

      string size = AttachmentInfo.Size == null ? string.Empty : MathD.FormatSizeText(AttachmentInfo.Size.Value);

      Deleted = deleted;

      // Falls back to "---" as the tooltip when the info has no path.
      Setup(AttachmentInfo.DisplayName, size, AttachmentInfo.FilePath ?? "---");

      ButtonDropdown.Visibility = Visibility.Collapsed;
    }



    /// <summary>
    /// Runs synchronously up to the awaited save, so a constructor returns before sound loading
    /// completes.
    /// </summary>
    public async void Setup(string title, string description, string tooltip)
    {

      TextTitle.Text = title;
      TextSoundTitle.Text = title;

      TextDescription.Text = description;

      GenericGridTooltipObject.ToolTip = tooltip;
      SoundGridTooltipObject.ToolTip = tooltip;

      // The player is used only when the option for that source kind is on and the extension is in
      // the wave list; an object built from an AttachmentInfo alone always shows the generic view.
      if (
        (MailManager.Options.PlayableWaveReceivedAttachments && Attachment != null &&
        MailConstants.WAVE_FILE_EXTENSIONS.Contains(Attachment.Extension)) ||
        (MailManager.Options.PlayableWaveDraftAttachments && DraftAttachment != null &&
        MailConstants.WAVE_FILE_EXTENSIONS.Contains(DraftAttachment.Extension))
        )
      {
        GridGeneric.Visibility = Visibility.Collapsed;
        GridSound.Visibility = Visibility.Visible;
        await SaveFileIfNecessary();
        // Opens without playing so the duration and volume appear before play is pressed.
        LoadSoundIfNecessary(false);
      }
      else
      {
        GridGeneric.Visibility = Visibility.Visible;
        GridSound.Visibility = Visibility.Collapsed;
      }
    }



    /// <summary>
    /// Picks by source in order: a received attachment is saved to the temp folder and opened; a
    /// draft opens from its own path; an info is saved first if needed.
    /// </summary>
    private async void OpenFile()
    {

      if (Attachment != null)
      {
        MailManager.FileManager.SaveOpenAttachment(Dispatcher, Attachment, MailFileManager.KnownFolders.Temp, true);
      }
      else if (DraftAttachment != null)
      {
        MailManager.FileManager.OpenFile(DraftAttachment.FilePath);
      }
      else if (AttachmentInfo != null)
      {
        MailManager.FileManager.OpenFile(await AttachmentInfo.GetPathAndSaveIfNeeded());
      }
    }

    private void ButtonDropdown_Click(object sender, RoutedEventArgs e)
    {

      // Anchoring the menu to the button places it there, and Handled stops the click from
      // bubbling to parent handlers.
      ButtonDropdown.ContextMenu.PlacementTarget = ButtonDropdown;
      ButtonDropdown.ContextMenu.IsOpen = true;

      e.Handled = true;
    }

    private void Download_Click(object sender, RoutedEventArgs e)
    {

      MailManager.FileManager.SaveAttachment(Dispatcher, Attachment, MailFileManager.KnownFolders.Choose);
    }

    private void DownloadDesktop_Click(object sender, RoutedEventArgs e)
    {

      MailManager.FileManager.SaveAttachment(Dispatcher, Attachment, MailFileManager.KnownFolders.Desktop);
    }

    private void DownloadAssigned_Click(object sender, RoutedEventArgs e)
    {

      MailManager.FileManager.SaveAttachment(Dispatcher, Attachment, MailFileManager.KnownFolders.Assigned);
    }

    private void OpenFile_Click(object sender, RoutedEventArgs e)
    {

      OpenFile();
    }

    private void ButtonDelete_Click(object sender, RoutedEventArgs e)
    {

      Deleted?.Invoke(this);
    }

    private void OpenFileCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {

      e.CanExecute = true;
    }

    private void OpenFileCommand_Executed(object sender, ExecutedRoutedEventArgs e)
    {

      OpenFile();
    }

    private void DownloadAll_Click(object sender, RoutedEventArgs e)
    {

      // Saves every allowed attachment of the received message; the chosen-folder variant passes a
      // fixed literal as the last argument, the desktop variant the message id.
      MailManager.FileManager.SaveAllAttachments(Dispatcher, AssignedTab.Received.AllowedAttachments,
        MailFileManager.KnownFolders.Choose, "sub");
    }

    private void DownloadAllDesktop_Click(object sender, RoutedEventArgs e)
    {

      MailManager.FileManager.SaveAllAttachments(Dispatcher, AssignedTab.Received.AllowedAttachments,
        MailFileManager.KnownFolders.Desktop, AssignedTab.Received.MessageIdFixed);
    }



    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {

      _audioHandler?.Close();

      // Keeps the shared handler list limited to handlers of loaded controls.
      MailManager.AudioManager.AudioHandlers.Remove(_audioHandler);
    }

    private async void ButtonSoundStart_Click(object sender, RoutedEventArgs e)
    {

      await SaveFileIfNecessary();

      // False when there is no saved info or the handler failed to open; the UI is then left
      // unchanged.
      if (!LoadSoundIfNecessary(true))
      {
        return;
      }

      _audioHandler.TogglePlayPause();

      // The UI follows the handler's resulting status: starting pauses other audio and runs the
      // timer, anything else stops the timer and snaps the slider.
      if (_audioHandler.Status == AudioHandler.PlayStatus.Playing)
      {
        OnSoundStarted();
      }
      else
      {
        OnSoundStopped();
      }
    }

    private async void ButtonSoundStop_Click(object sender, RoutedEventArgs e)
    {

      await SaveFileIfNecessary();

      if (!LoadSoundIfNecessary(false))
      {
        return;
      }

      _audioHandler?.Stop();

      OnSoundStopped();
    }



    private void ManualSoundPositionChange(double? value)
    {

      // A null position or volume leaves the slider where it is.
      if (value == null)
      {
        return;
      }

      _sliderManualChange = true;
      SliderSoundPosition.Value = value.Value;
      _sliderManualChange = false;
    }

    private void ManualSoundVolumeChange(double? value)
    {

      if (value == null)
      {
        return;
      }

      _sliderManualChange = true;
      SliderSoundVolume.Value = value.Value;
      _sliderManualChange = false;
    }

    /// <summary>
    /// When no cached info exists, or its file is gone, a received attachment is saved to temp and
    /// the info replaced, while a draft registers its existing file path.
    /// </summary>
    private async Task SaveFileIfNecessary()
    {

      if (AttachmentInfo == null)
      {
        AttachmentInfo = MailManager.FileManager.AttachmentInfos.Find(j => j.Equals(Attachment));
      }

      if (AttachmentInfo == null || !AttachmentInfo.Exists)
      {
        if (Attachment != null)
        {
          AttachmentInfo = await MailManager.FileManager.SaveAttachmentAsync(Dispatcher, Attachment, MailFileManager.KnownFolders.Temp);
        }
        else
        {
          MailManager.FileManager.AddAttachmentInfo(DraftAttachment.ContentId, DraftAttachment.DisplayName, DraftAttachment.FilePath, false);
        }
      }
    }

    /// <summary>
    /// The handler is built only once; later calls just report Opened, so the play argument matters
    /// only on the first call.
    /// </summary>
    private bool LoadSoundIfNecessary(bool play)
    {

      if (AttachmentInfo == null)
      {
        return false;
      }

      if (_audioHandler != null)
      {
        return _audioHandler.Opened;
      }

      _audioHandler = new AudioHandler();

      if (!MailManager.AudioManager.AudioHandlers.Contains(_audioHandler))
      {
        MailManager.AudioManager.AudioHandlers.Add(_audioHandler);
      }

      // 0.04 s gives 25 slider updates per second while playing, on this control's dispatcher.
      _audioTimer = new DispatcherTimer(TimeSpan.FromSeconds(0.04), DispatcherPriority.Normal, OnTick, Dispatcher);

      _audioHandler.PlayStarted += OnSoundStarted;
      _audioHandler.PlayPaused += OnSoundStopped;
      _audioHandler.PlayStopped += OnSoundStopped;
      _audioHandler.PlayFinished += OnSoundStopped;
      _audioHandler.Loaded += OnAudioLoad;

      // If the file is missing, the handler stays unopened and false is returned; that handler is
      // kept, so later calls return false without retrying.
      if (AttachmentInfo.Exists)
      {
        if (play)
        {
          _audioHandler.Play(AttachmentInfo.FilePath);
        }
        else
        {
          _audioHandler.Open(AttachmentInfo.FilePath);
        }
      }

      return _audioHandler.Opened;
    }

    private void OnSoundStarted()
    {

      // Pausing the other handlers means only one attachment plays at a time.
      MailManager.AudioManager.PauseAllOtherAudios(_audioHandler);

      _audioTimer.Start();
    }

    private void OnSoundStopped()
    {

      _audioTimer.Stop();

      ManualSoundPositionChange(_audioHandler.RelativePosition);
    }

    private void OnAudioLoad()
    {

      if (_audioLengthSet)
      {
        return;
      }

      var length = _audioHandler.Length;

      if (length != null)
      {
        // Length is in seconds: 125 gives 2 minutes and 5 seconds, shown as "2:05".
        var minutes = (int)(length / 60);
        var seconds = (int)(length % 60);

        TextSoundDuration.Text = $"{minutes}:{seconds:00}";

        _audioLengthSet = true;
      }
      else
      {
        // An unknown length leaves the flag false, so the next Loaded event tries again.
        TextSoundDuration.Text = string.Empty;
      }

      // Shows the shared volume without triggering SetAllAudioVolumes.
      ManualSoundVolumeChange(MailManager.AudioManager.SoundVolume);
    }

    private void OnTick(object sender, EventArgs args)
    {

      ManualSoundPositionChange(_audioHandler.RelativePosition);
    }

    private void ButtonSoundVolume_Click(object sender, RoutedEventArgs e)
    {

      // This write is not guarded by the flag, so once a handler exists ValueChanged reapplies the
      // shared volume to all handlers.
      SliderSoundVolume.Value = MailManager.AudioManager.SoundVolume;

      PopupSoundVolume.IsOpen = !PopupSoundVolume.IsOpen;
    }

    private void SliderSoundVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {

      if (_sliderManualChange || _audioHandler == null)
      {
        return;
      }

      // Volume is global: one slider change sets every registered handler.
      MailManager.AudioManager.SetAllAudioVolumes(SliderSoundVolume.Value);
    }

    private void SliderSoundPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {

      // Ignores code-driven updates and any change before audio is open.
      if (_sliderManualChange || _audioHandler == null || !_audioHandler.Opened)
      {
        return;
      }

      // Stopping the timer and pausing keeps the next tick from overwriting the seek; nothing
      // resumes playback afterwards.
      _audioTimer.Stop();

      if (_audioHandler.Status == AudioHandler.PlayStatus.Playing)
      {
        _audioHandler.Pause();
      }

      _audioHandler.SetPositionRelative(e.NewValue);
    }

  }

}
