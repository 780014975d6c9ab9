/*
 * Talks to a background transcription server over a per-user named pipe with a line protocol. The
 * pipe is opened lazily and the server must greet with 'Hello'; each command is one written line,
 * answered by lines that end with '<OK>', '<ERROR>' or '<ERROR:n>'. SendCommand leaves the reply
 * in _Response and the outcome in _ErrorCode, and the public methods read those fields straight
 * after it, so each call overwrites the previous result. Connection failures are reported in
 * message boxes owned by Handle, with the host's folder check suspended while they are open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.IO.Pipes;

namespace ValreRia.BgndTranscription.Client
{
	class Comm : IWin32Window
	{
    public event Func<Boolean, Boolean> SetFolderCheckEnabled;
		#region Private Members
		private NamedPipeClientStream _Pipe;
		private string _Response = string.Empty;
		private int _ErrorCode = 0;
		protected Boolean OnSetFolderCheckEnabled(System.Boolean value)
		{
			var handler = SetFolderCheckEnabled;
			return handler != null ? handler(value) : false;
		}
		#endregion
		#region Public Members

		// properties
		public IntPtr Handle 
		{ 
			get; 
			internal set; 
		}

    /// <summary>
    /// Must match the server's pipe name. Any ':' is removed from the user name, so 'a:b' yields
    /// 'DgnBgndTranscription_ab'.
    /// </summary>
    private string PipeName
    {
      get
      {
       return "DgnBgndTranscription_" + Environment.UserName.Replace(":", ""); 
      }
    } 
		// functions
		public Status Status()
		{
			// Any reply text not listed below, including the empty response left by a failed
			// command, yields UNKNOWN.
			Status result = ValreRia.BgndTranscription.Status.UNKNOWN;
			SendCommand("STATUS");
			switch (_Response)
			{
				case "UNKNOWN":
					result = ValreRia.BgndTranscription.Status.UNKNOWN;
					break;
				case "INITIALIZING":
					result = ValreRia.BgndTranscription.Status.INITIALIZING;
					break;
				case "READY":
					result = ValreRia.BgndTranscription.Status.READY;
					break;
				case "PAUSED":
					result = ValreRia.BgndTranscription.Status.PAUSED;
					break;
				case "TRANSCRIBING":
					result = ValreRia.BgndTranscription.Status.TRANSCRIBING;
					break;
				case "GETSPEAKERS":
					result = ValreRia.BgndTranscription.Status.GETSPEAKERS;
					break;
			}
			return result;
		}

		public bool Add(string Filename, string Speaker, string Topic = null)
		{
			bool result = false;
			// The path is checked on this machine before sending. A null or empty Topic sends 'ADD
			// path|speaker'; otherwise 'ADD path|speaker|topic' is sent.
			if (File.Exists(Filename))
			{
				if (string.IsNullOrEmpty(Topic))
				{
					result = SendCommand("ADD " + Filename + "|" + Speaker);
				}
				else
				{
					result = SendCommand("ADD " + Filename + "|" + Speaker + "|" + Topic);
				}
			}
			return result;
		}

		public bool Remove(string Filename)
		{
			bool result = false;
			if (!string.IsNullOrEmpty(Filename))
			{
				result = SendCommand("REMOVE " + Filename);
			}
			return result;
		}

		public string List()
		{
			string result = string.Empty;
			SendCommand("LIST");
			// Multi-line replies arrive joined with Environment.NewLine, and the text is returned
			// only when the last recorded error code is zero.
			if (_ErrorCode == 0)
			{
				result = _Response;
			}
			return result;
		}

		public string Speakers(bool bWithTopics = false)
		{
			string result = string.Empty;
			if (bWithTopics)
			{
				SendCommand("GETSPEAKERSWITHTOPICS");
			}
			else
			{
				SendCommand("GETSPEAKERS");
			}
			if (_ErrorCode == 0)
			{
				result = _Response;
			}
			return result;
		}

		public bool StartQueue()
		{
			SendCommand("STARTQUEUE");
			return _ErrorCode == 0 ? true : false;
		}

		public bool PauseQueue()
		{
			SendCommand("PAUSEQUEUE");
			return _ErrorCode == 0 ? true : false;
		}

		public bool LockPauseQueue()
		{
			SendCommand("LOCKPAUSEQUEUE");
			return _ErrorCode == 0 ? true : false;
		}

		public bool ClearQueue()
		{
			SendCommand("CLEARQUEUE");
			return _ErrorCode == 0 ? true : false;
		}

		public bool ReleaseDragon()
		{
			SendCommand("RELEASEDRAGON");
			return _ErrorCode == 0 ? true : false;
		}

		public bool Subscribe(IntPtr hWnd)
		{
			// Both subscription calls return true whatever SendCommand reports.
			SendCommand("SUBSCRIBE " + hWnd.ToString());
			return true;
		}

		public bool UnSubscribe()
		{
			SendCommand("UNSUBSCRIBE");
			return true;
		}

		public bool Shutdown()
		{
			SendCommand("SHUTDOWN");
			return _ErrorCode == 0 ? true : false;
		}
		#endregion
		#region Private Functions

		private bool SendCommand(string Command)
		{
			// A stream whose connection has dropped is disposed, so that OpenPipe reconnects on
			// this call.
			if (_Pipe != null && !_Pipe.IsConnected)
			{
				_Pipe.Dispose();
				_Pipe = null;
			}
			if (_Pipe == null)
			{
				OpenPipe();
			}
			if (_Pipe == null)
			{
				return false;
			}
			else
			{
				// Reset so that a reply or error from an earlier command cannot be read as this
				// command's result.
				_Response = string.Empty;
				_ErrorCode = 0;
				if (_Pipe != null)
				{
					if (_Pipe.IsConnected)
					{
            // The reader and writer are left undisposed, because disposing either would by default
            // close the pipe that later commands share.
            StreamReader reader = new StreamReader(_Pipe);
						StreamWriter writer = new StreamWriter(_Pipe);
						try
						{
							// A failed write makes the command fail without reading a reply.
							writer.WriteLine(Command);
							writer.Flush();
						}
						catch (Exception)
						{
							_ErrorCode = -1;
							return false;
						}
						string line = string.Empty;
						while (true)
						{
							string input = reader.ReadLine();
							// End of stream, '<OK>' and '<ERROR>' all end the reply, but only
							// '<ERROR>' marks failure, with code -1.
							if (input == null || input == "<OK>" || input == "<ERROR>")
							{
								if (input == "<ERROR>")
								{
									_ErrorCode = -1;
								}
								break;
							}
							if (input.StartsWith("<ERROR:") && input.EndsWith(">"))
							{
								// Example: '<ERROR:42>' strips 7 leading characters and 1 trailing
								// character to parse 42, and '<ERROR:x>' becomes -1. '<ERROR:0>'
								// leaves 0, so the reply ends with 'ErrCode: Unknown' and still
								// counts as success.
								if (!int.TryParse(input.Substring("<ERROR:".Length, input.Length - ("<ERROR:".Length + ">".Length)), out _ErrorCode))
								{
									_ErrorCode = -1;
								}
								string ErrorValue = string.Empty;
								if (_ErrorCode == 0)
								{
									ErrorValue = "ErrCode: Unknown";
								}
								else
								{
									ErrorValue = "ErrCode: " + _ErrorCode.ToString();
								}
								if (line.Length > 0)
								{
									line = line + System.Environment.NewLine + ErrorValue;
									break;
								}
								else
								{
									line = ErrorValue;
									break;
								}
							}
							else
							{
								if (line.Length > 0)
								{
									line = line + Environment.NewLine + input;
								}
								else
								{
									line = input;
								}
							}
						}
						// On failure _Response stays empty, so the error text gathered in line is
						// not passed on.
						if (_ErrorCode == 0)
						{
							_Response = line;
						}
					}
				}
				if (_ErrorCode == 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
    /// <summary>
    /// Limits the general connection-error box to once per instance, while the timeout box shows on
    /// every failed attempt.
    /// </summary>
    private Boolean bMessageShown;
    private System.Boolean OpenPipe()
    {
      bool bResult = false;

      if (_Pipe == null)
      {
        // The one-argument constructor targets the pipe on the local machine and opens it for both
        // reading and writing.
        _Pipe = new NamedPipeClientStream(PipeName);
      }
      if (!_Pipe.IsConnected)
      {
        try
        {
          _Pipe.Connect(5000); // 5 seconds timeout
        }
        catch (TimeoutException)
        {
          // The folder check is suspended while the modal box is open and re-enabled only if the
          // handler reported true.
          Boolean value = OnSetFolderCheckEnabled(false);
          MessageBox.Show(this, RalviDor.Localization.Dragon.ErrorCommsDragonNoConnectionTimeOut, 
            RalviDor.Localization.Dragon.ErrorCommsDragonBGSRHeader);
          if (value)
          {
             OnSetFolderCheckEnabled(true);
          }
          // Clearing the field makes SendCommand report failure and makes the next call build a
          // new stream.
          _Pipe = null;
        }
        catch (Exception ex)
        {
          if (!bMessageShown)
          {
            Boolean value = OnSetFolderCheckEnabled(false);
            MessageBox.Show(this, RalviDor.Localization.Dragon.ErrorCommsDragonNoConnection + "\n" + ex.Message, 
              RalviDor.Localization.Dragon.ErrorCommsDragonBGSRHeader);
            if (value)
            {
               OnSetFolderCheckEnabled(true);
            }
            bMessageShown = true;
          }
          _Pipe = null;
        }
      }
      if (_Pipe != null)
      {
        if (_Pipe.IsConnected)
        {
          var reader = new StreamReader(_Pipe);
          var writer = new StreamWriter(_Pipe);
          // The result only reflects the 'Hello' greeting; SendCommand checks _Pipe, not this
          // return value.
          string response = reader.ReadLine();
          if (response == "Hello")
          {
            bResult = true;
          }
        }
      }
      return bResult;
    }
		#endregion
	}
}
