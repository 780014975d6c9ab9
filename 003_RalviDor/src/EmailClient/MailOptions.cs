/*
 * Holds the mail client's settings as settable properties with built-in defaults.
 * SetupUiContextBehavior applies a preset by overwriting the three properties that decide where a
 * mail or reply opens and whether the original stays open. It leaves every other property as it
 * is.
 */
using System;

namespace RalviDor.EmailClient
{
    public class MailOptions
    {
        /// <summary>
        /// Presets read only by SetupUiContextBehavior. Each value expands there into a fixed
        /// combination of DisplayNormalMode, DisplayResponseMode and ResponseMode.
        /// </summary>
        public enum MailDisplayBehavior
        {
            WindowsOnly,
            Tabs,
            SingularWindow
        }
        public enum MailDisplayMode
        {
            NewWindow,
            NewTabs,
            Override
        }
        public enum MailReplyMode
        {
            OpenNew,
            CloseOriginal
        }
        public enum TempAttachmentMode
        {
            Always,
            Never,
            OnlyIfOld
        }

        // Flags/Properties

        public bool DebugMode { get; set; } = false;

        /// <summary>
        /// These three defaults equal the WindowsOnly preset (NewWindow, Override, CloseOriginal),
        /// so a fresh instance behaves as if WindowsOnly had been applied.
        /// </summary>
        public MailDisplayMode DisplayNormalMode { get; set; } = MailDisplayMode.NewWindow;
        public MailDisplayMode DisplayResponseMode { get; set; } = MailDisplayMode.Override;
        public MailReplyMode ResponseMode { get; set; } = MailReplyMode.CloseOriginal;
        /// <summary>
        /// The constructor takes hours, minutes and seconds, so the default is three hours.
        /// </summary>
        public TimeSpan OldThreshold { get; set; } = new TimeSpan(3, 0, 0);

        public TempAttachmentMode TempAttachmentSaveMode { get; set; } = TempAttachmentMode.Always;
        public TempAttachmentMode TempAttachmentDisposeMode { get; set; } = TempAttachmentMode.Always;

        public string[] TempAttachmentAlwaysOverwriteExtensions { get; set; } = new string[] { ".eml" };
        public string[] AllowedTempAttachmentExtensions { get; set; } = MailConstants.DEFAULT_ALLOWED_INLINE_ATTACHMENT_EXTENSIONS;

        public bool AllowAllTempAttachmentExtensions { get; set; } = false;

        public bool IgnoreImageWarnings { get; set; } = false;
        public bool IgnoreLinkWarnings { get; set; } = true;

        public bool IgnoreExecutableWarnings { get; set; } = false;
        public bool IgnoreExecutableCheck { get; set; } = false;

        public bool HideExecutableAttachments { get; set; } = true;


        public bool PlayableWaveReceivedAttachments { get; set; } = false;
        public bool PlayableWaveDraftAttachments { get; set; } = false;

        public bool AllowDefaultReceivedContextMenu { get; set; } = false;
        public bool AllowDefaultDraftContextMenu { get; set; } = false;

        /// <summary>
        /// Only the three display and reply properties change. Any value outside the enum, such as
        /// (MailDisplayBehavior)7 cast from an int, falls to default and leaves all three
        /// unchanged.
        /// </summary>
        public void SetupUiContextBehavior(MailDisplayBehavior behavior)
        {
            switch (behavior)
            {
                case MailDisplayBehavior.WindowsOnly:
                    {
                        DisplayNormalMode = MailDisplayMode.NewWindow;
                        DisplayResponseMode = MailDisplayMode.Override;
                        ResponseMode = MailReplyMode.CloseOriginal;
                        break;
                    }
                case MailDisplayBehavior.Tabs:
                    {
                        DisplayNormalMode = MailDisplayMode.NewTabs;
                        DisplayResponseMode = MailDisplayMode.NewTabs;
                        ResponseMode = MailReplyMode.OpenNew;
                        break;
                    }
                // One view is reused for both normal mails and responses.
                case MailDisplayBehavior.SingularWindow:
                    {
                        DisplayNormalMode = MailDisplayMode.Override;
                        DisplayResponseMode = MailDisplayMode.Override;
                        ResponseMode = MailReplyMode.CloseOriginal;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
    }
}
