/*
 * Exposes a COM-visible transcription queue client in which each queue call is forwarded to a Comm
 * instance that sends a text command over a named pipe. Server notifications travel the other way.
 * Initialize sends the handle of a hidden TextBox to the server with SUBSCRIBE, and each text
 * written into that box is parsed in the TextChanged handler and raised as StatusChanged,
 * TranscriptionStarted or TranscriptionCompleted. The host's SetFolderCheckEnabled handler is also
 * wired into Comm, so both classes can suspend the folder check around error message boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreRia.BgndTranscription;
using ValreRia.BgndTranscription.Client;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Concurrent;

namespace ValreRia.BgndTranscription
{
	[Guid("2CEEA2D6-3CCC-40EF-908E-0CA82EF539E3")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[ComSourceInterfaces(typeof(IBgndTranscriptionEvents))]
	public class BgndTranscriptionClient : IBgndTranscriptionClient
	{
		/// <summary>
		/// Not placed on any form here; only its window handle and its Text changes are used, as
		/// the channel for server messages.
		/// </summary>
		private TextBox txtReceiver;
		private Comm Comm;

		#region Events Structure

		[ComVisible(false)]
		public delegate void StatusChangedEventHandler(Status Status);
		[ComVisible(false)]
		public delegate void TranscriptionCompletedEventHandler(bool Success, string Filename, string Speaker);
		[ComVisible(false)]
		public delegate void TranscriptionStartedEventHandler(string Filename);
		[ComVisible(false)]
		public delegate void SetFolderCheckEnabledEventHandler(ref Boolean Value);

        public event StatusChangedEventHandler StatusChanged;

        public event TranscriptionCompletedEventHandler TranscriptionCompleted;

        public event TranscriptionStartedEventHandler TranscriptionStarted;

        public event SetFolderCheckEnabledEventHandler SetFolderCheckEnabled;
		#endregion

		#region Constructors and Destructor
		public BgndTranscriptionClient()
		{
			txtReceiver = new TextBox();
			Comm = new Comm();
		}

		/// <summary>
		/// Sets the owner handle for Comm's message boxes and registers the receiver. The
		/// TextChanged handler is attached only if Subscribe returns without throwing.
		/// </summary>
		void IBgndTranscriptionClient.Initialize(int ownerWindowHandle)
		{
			try
			{
				Comm.Handle = new IntPtr(ownerWindowHandle);
				Comm.SetFolderCheckEnabled += new Func<bool, bool>(OnSetFolderCheckEnabled);
				Comm.Subscribe(txtReceiver.Handle);
				// listen for messages from server
				txtReceiver.TextChanged += new EventHandler(txtReceiver_TextChanged);
			}
			catch (Exception ex)
			{
				// The folder check is switched off while the modal box is open. It is switched
				// back on only if the host's handler left true in its ref argument, and with no
				// handler nothing is restored.
				bool value = OnSetFolderCheckEnabled(false);
				MessageBox.Show(Comm, "Error in Subscribe: " + ex.ToString());
                if (value)
                {
                    OnSetFolderCheckEnabled(true);
                }
                // cannot talk to server - rethrow error
                throw new Exception("Cannot subscribe to message queue. Is server running?", ex);
			}
		}

		/// <summary>
		/// Runs on the finalizer thread and sends UNSUBSCRIBE through Comm, which first reconnects
		/// the pipe if it has been dropped.
		/// </summary>
		~BgndTranscriptionClient()
		{
			Comm.UnSubscribe();
		}
		#endregion

        /// <summary>
        /// Returns false when nothing is subscribed; otherwise it returns whatever the handler
        /// stored in the ref parameter, which callers treat as meaning restore afterwards.
        /// </summary>
        private Boolean OnSetFolderCheckEnabled(Boolean value)
        {
            SetFolderCheckEnabledEventHandler handler = SetFolderCheckEnabled;
            if (handler == null) return false;
            handler(ref value);
            return value;
        }

		#region Event handling from Server
		void txtReceiver_TextChanged(object sender, EventArgs e)
		{
			if (txtReceiver.Text.Length > 0)
			{
				// Only the text before the colon of the format string is used, as a prefix.
				// Example: 'BGNDTRANSCRIPTION_COMPLETED: <OK> C:\a b.wav|spk1' gives idx 27 and
				// message '<OK> C:\a b.wav|spk1'. Splitting at the first space gives status
				// '<OK>', and splitting at the first '|' gives filename 'C:\a b.wav' and Speaker
				// 'spk1'.
				int idx = "BGNDTRANSCRIPTION_COMPLETED: {0} {1}|{2}".IndexOf(':');
				if (idx > 0 && txtReceiver.Text.StartsWith("BGNDTRANSCRIPTION_COMPLETED: {0} {1}|{2}".Substring(0, idx)))
				{
					string message = txtReceiver.Text.Substring(idx + 2);
					idx = message.IndexOf(' ');
					string filename = message.Substring(idx + 1);
					string status = message.Substring(0, idx);
					string Speaker = string.Empty;
					idx = filename.IndexOf('|');
					if (idx > 0)
					{
						Speaker = filename.Substring(idx + 1);
						filename = filename.Substring(0, idx);

					}
					bool bSuccess = false;
					if (status == "<OK>")
					{
						bSuccess = true;
					}
					try
					{
						if (TranscriptionCompleted != null)
						{
							// BeginInvoke queues the call on the TextBox's thread, so subscribers
							// run after this handler has cleared the text. The null test is
							// repeated because handlers may be removed before the call runs, and
							// exceptions they throw fall outside this try.
							txtReceiver.BeginInvoke(new Action(delegate { if (TranscriptionCompleted != null) TranscriptionCompleted(bSuccess, filename, Speaker); }));
						}
					}
					catch (Exception)
					{
					}
				}
				else
				{
					idx = "BGNDTRANSCRIPTION_STATUS: {0}".IndexOf(':');
					if (idx > 0 && txtReceiver.Text.StartsWith("BGNDTRANSCRIPTION_STATUS: {0}".Substring(0, idx)))
					{
						string value = txtReceiver.Text.Substring(idx + 2);
						Status status;
						// Text that names no Status member falls back to UNKNOWN, and the event is
						// raised synchronously here.
						if (!Enum.TryParse<Status>(value, out status))
						{
							status = Status.UNKNOWN;
						}
						if (StatusChanged != null)
						{
							StatusChanged.Invoke(status);
						}
					}
					else
					{
						idx = "BGNDTRANSCRIPTION_STARTED: {0}".IndexOf(':');
						if (idx > 0 && txtReceiver.Text.StartsWith("BGNDTRANSCRIPTION_STARTED: {0}".Substring(0, idx)))
						{
							string filename = txtReceiver.Text.Substring(idx + 2);
							try
							{
								if (TranscriptionStarted != null)
								{
									TranscriptionStarted.Invoke(filename);
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
				// Clearing the text raises TextChanged again, which the Length check turns into a
				// no-op. It also lets an identical next message register as a change.
				txtReceiver.Text = string.Empty;
			}
		}
		#endregion

		#region Queue Management Functions
		bool IBgndTranscriptionClient.StartQueue()
		{
			return Comm.StartQueue();
		}

		bool IBgndTranscriptionClient.PauseQueue()
		{
			return Comm.PauseQueue();
		}

		bool IBgndTranscriptionClient.LockPauseQueue()
		{
			return Comm.LockPauseQueue();
		}

        bool IBgndTranscriptionClient.ReleaseDragon()
        {
            return Comm.ReleaseDragon();
        }
		
		bool IBgndTranscriptionClient.ClearQueue()
		{
			return Comm.ClearQueue();
		}

		/// <summary>
		/// Comm returns false without contacting the server when the file does not exist on this
		/// machine.
		/// </summary>
		bool IBgndTranscriptionClient.Add(string Filename, string Speaker, string Topic)
		{
			bool bResult = Comm.Add(Filename, Speaker, Topic);
			return bResult;
		}

		bool IBgndTranscriptionClient.Remove(string Filename)
		{
			return Comm.Remove(Filename);
		}

		string IBgndTranscriptionClient.List()
		{
			return Comm.List();
		}

		string IBgndTranscriptionClient.Speakers(bool bWithTopics)
		{
			return Comm.Speakers(bWithTopics);
		}

		Status IBgndTranscriptionClient.Status()
		{
			return Comm.Status();
		}

		bool IBgndTranscriptionClient.Shutdown()
		{
			return Comm.Shutdown();
		}
		#endregion
	}
}
