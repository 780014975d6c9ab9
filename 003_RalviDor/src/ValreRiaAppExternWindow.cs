/*
 * Wraps a window object so that COM clients can drive and observe it. A client first calls
 * ValreRiaAppShow, which creates the window, hooks its key callback and shows it. After that, the
 * client reads and writes the sound properties and sends commands through SetSpecificFunction,
 * which become SetSpecificTask calls on the window. Key presses on the window go to
 * _valreRiaAppWindow_ProcessingKey, which turns them into text command names raised through the
 * ProcessingKey event.
 */
using System;

namespace RalviDor
{
  /// <summary>
  /// Connector class between ValreRiaApp and the touch interface
  /// </summary>
	[System.Runtime.InteropServices.GuidAttribute("9230FD9A-B22F-43EE-A72B-FA4ABF85DE0A")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ComSourceInterfaces(typeof(IValreRiaAppEvents))]  
  public class ValreRiaAppExternWindow : IValreRiaAppExternWindow
  {
    /// <summary>
    /// keyValue is passed by ref, so a handler can replace the text, and later handlers see the
    /// replaced value.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public delegate void ProcessingKeyDel(string commandKey, string subKey, ref string keyValue);
    public event ProcessingKeyDel ProcessingKey;
		/// <summary>
		/// Raises ProcessingKey only when at least one handler is attached; with none attached,
		/// keyValue is left unchanged.
		/// </summary>
		protected void OnProcessingKey(string commandKey, string subKey, ref string keyValue)
		{
			// Copying to a local means the null check and the invocation use the same delegate
			// list, even if handlers are removed in between.
			ProcessingKeyDel evt = ProcessingKey;

			if (evt != null)
				evt(commandKey, subKey, ref keyValue);
		}
		/// <summary>
		/// This is null until ValreRiaAppShow runs, and it is replaced each time that method is
		/// called.
		/// </summary>
		private ValreRiaAppWindow _valreRiaAppWindow;
    [System.Runtime.InteropServices.DllImport("Shcore.dll")]
    private static extern IntPtr SetProcessDpiAwareness(int value);
    /// <summary>
    /// Returns false only when the native call throws, for example when Shcore.dll or its entry
    /// point cannot be loaded. The native return value is ignored, so true means only that the call
    /// did not throw.
    /// </summary>
    public bool TurnOffDpiAwareness()
    {
      try
      {
        SetProcessDpiAwareness(0);
        return true;
      }
      catch
      {
        return false;
      }
    }
    /// <summary>
    /// This and the following properties require ValreRiaAppShow to have run first; before that the
    /// window field is null and access throws.
    /// </summary>
    public double SoundLength
    {
      get
      {
        return _valreRiaAppWindow.SoundLength;
      }
      set
      {
        _valreRiaAppWindow.SoundLength = value;
      }
    }
    public double SoundPosition
		{
			get
			{
				return _valreRiaAppWindow.SoundPosition;
			}
			set
			{
				_valreRiaAppWindow.SoundPosition = value;
			}
		}
    public string FormattedSoundPosition
		{
			get
			{
				return _valreRiaAppWindow.FormattedSoundPosition;
			}
			set
			{
				_valreRiaAppWindow.FormattedSoundPosition = value;
			}
		}
    public int PerPositionValue
		{
			get
			{
				return _valreRiaAppWindow.PerPositionValue;
			}
			set
			{
				_valreRiaAppWindow.PerPositionValue = value;
			}
		}

    /// <summary>
    /// The window is constructed on the calling thread, and the event subscription and Show run on
    /// the window's dispatcher thread. When the caller is not on that thread, BeginInvoke queues
    /// them asynchronously, so the window may not be shown yet when this returns.
    /// </summary>
    public void ValreRiaAppShow()
    {
			_valreRiaAppWindow = new ValreRiaAppWindow();

			System.Windows.Forms.MethodInvoker thisThread = new System.Windows.Forms.MethodInvoker(delegate (){
				_valreRiaAppWindow.ProcessingKey += new ValreRiaAppWindow.ProcessingValreRiaAppKeyDel(_valreRiaAppWindow_ProcessingKey);
				_valreRiaAppWindow.Show();
			});

			if (_valreRiaAppWindow.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
					thisThread();
			else
					_valreRiaAppWindow.Dispatcher.BeginInvoke(thisThread);
		}

    /// <summary>
    /// SetSpecificFunction acts only on the four Set_ members. Every other value falls through and
    /// returns a fresh empty object.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum ValreRiaAppFunctions
    {
      Play_On = 0,
      Play_Off,
      Record_On,
      Record_Off,
      Insert_On,
      Insert_Off,
      Rewind_On,
      Rewind_Off,
      Forward_On,
      Forward_Off,
      Stop_On,
      Stop_Off,
      Set_Button,
      Set_UserImage,
      Set_RefreshData,
      Set_Filename
    }
    /// <summary>
    /// The values are single bits, but the switch compares exact values. A combined state such as
    /// 0x03 matches no case.
    /// </summary>
    private enum ButtonState
		{
			rsNoFileLoaded = 0x00,
			rsStopped      = 0x01,
			rsPlaying      = 0x02,
			rsRecording    = 0x04,
			rsPaused       = 0x08,
			rsSeekBack     = 0x10,
			rsSeekForward  = 0x20
		};
    /// <summary>
    /// Returns the possibly updated button value for Set_Button with an int that matches a case.
    /// For a matching int, the result is the valueToBool that SetSpecificTask may have changed
    /// through ref. For an unmatched int it is null. In all other cases it is a new plain object.
    /// </summary>
    public object SetSpecificFunction(ValreRiaAppFunctions thisFunction, ref object thisValue)
    {
      object retValue = new object();

      switch (thisFunction)
      {
        case ValreRiaAppFunctions.Set_Filename:
          _valreRiaAppWindow.SetSpecificTask(ValreRiaAppWindow.ProcessingValreRiaAppKey.SetFilename, ref thisValue);
          break;

        case ValreRiaAppFunctions.Set_RefreshData:
          _valreRiaAppWindow.SetSpecificTask(ValreRiaAppWindow.ProcessingValreRiaAppKey.SetRefreshUserData, ref thisValue);
          break;

        case ValreRiaAppFunctions.Set_UserImage:
          _valreRiaAppWindow.SetSpecificTask(ValreRiaAppWindow.ProcessingValreRiaAppKey.SetUserImage, ref thisValue);
          break;

        case ValreRiaAppFunctions.Set_Button:
          if (thisValue != null)
          {
            object valueToBool = new object();
            valueToBool = null;

            // The unboxing requires thisValue to be a boxed int; any other boxed type throws
            // InvalidCastException here.
            switch ((int) thisValue)
            {
              case (int) ButtonState.rsStopped:
                _valreRiaAppWindow.SetSpecificTask(ValreRiaAppWindow.ProcessingValreRiaAppKey.IsStopped, ref valueToBool);
                break;

              case (int) ButtonState.rsPaused:
                _valreRiaAppWindow.SetSpecificTask(ValreRiaAppWindow.ProcessingValreRiaAppKey.IsPaused, ref valueToBool);
                break;

              case (int) ButtonState.rsPlaying:
                _valreRiaAppWindow.SetSpecificTask(ValreRiaAppWindow.ProcessingValreRiaAppKey.IsPlaying, ref valueToBool);
                break;
                
              case (int) ButtonState.rsRecording:
                // Recording is the only state that sends true; every other state sends null. Both
                // rsNoFileLoaded (0) and rsStopped (1) map to IsStopped.
                valueToBool = true;
                _valreRiaAppWindow.SetSpecificTask(ValreRiaAppWindow.ProcessingValreRiaAppKey.IsRecording, ref valueToBool);
                break;

              case (int) ButtonState.rsSeekBack:
                _valreRiaAppWindow.SetSpecificTask(ValreRiaAppWindow.ProcessingValreRiaAppKey.IsRewinding, ref valueToBool);
                break;

              case (int) ButtonState.rsSeekForward:
                _valreRiaAppWindow.SetSpecificTask(ValreRiaAppWindow.ProcessingValreRiaAppKey.IsFastForward, ref valueToBool);
                break;

              case (int) ButtonState.rsNoFileLoaded:
                _valreRiaAppWindow.SetSpecificTask(ValreRiaAppWindow.ProcessingValreRiaAppKey.IsStopped, ref valueToBool);
                break;
            }

            retValue = valueToBool;
          }
          break;

      }

      return retValue;
    }

    /// <summary>
    /// Maps each window key to one or two command names and raises them in order, all sharing one
    /// text value. For example, ButtonPlay raises "Listen-On" and then "Listen-Off", and the second
    /// call receives whatever the first call's handlers left in theKeyValue. Keys with no case
    /// raise nothing.
    /// </summary>
    private object _valreRiaAppWindow_ProcessingKey(ValreRiaAppWindow.ProcessingValreRiaAppKey processKey, object keyValue)
    {
      object retValue = new object();
      string theKeyValue;
      // A null keyValue throws NullReferenceException here, before any event is raised.
      theKeyValue = keyValue.ToString();

      switch (processKey)
      {
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.PositionTimeSet:
        {
          OnProcessingKey("PositionTimeSet", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonPlay:
        {
          // Play, Record, Stop and Insert are sent as an On/Off pair for each press. Rewind and
          // Forward arrive as separate On and Off keys from the window.
          OnProcessingKey("Listen-On", "", ref theKeyValue);
          OnProcessingKey("Listen-Off", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonRecord:
        {
          OnProcessingKey("Record-On", "", ref theKeyValue);
          OnProcessingKey("Record-Off", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonStop:
        {
          OnProcessingKey("Stop-On", "", ref theKeyValue);
          OnProcessingKey("Stop-Off", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonRewind_On:
        {
          OnProcessingKey("Rew-On", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonRewind_Off:
        {
          OnProcessingKey("Rew-Off", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonForward_On:
        {
          OnProcessingKey("FF-On", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonForward_Off:
        {
          OnProcessingKey("FF-Off", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonEOL:
        {
          OnProcessingKey("EOL-On", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonInsert:
        {
          OnProcessingKey("ins/ovwr-on", "", ref theKeyValue);
          OnProcessingKey("ins/ovwr-Off", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonDelete:
        {
          OnProcessingKey("deletedictation", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonOpenOptions:
        {
          OnProcessingKey("openoptions", "", ref theKeyValue);
          break;
        }
        case ValreRiaAppWindow.ProcessingValreRiaAppKey.ButtonOpenWorkflow:
        {
          OnProcessingKey("openworkflow", "", ref theKeyValue);
          break;
        }
      }

      // This is always a new empty object; changes that handlers make to theKeyValue are not
      // returned to the window.
      return retValue;
    }

		/// <summary>
		/// Throws if ValreRiaAppShow was never called.
		/// </summary>
		public void CloseValreRiaAppWindow()
		{
			_valreRiaAppWindow.Close();
		}
    /// <summary>
    /// COM clients create the object through this public parameterless constructor; no window
    /// exists until ValreRiaAppShow is called.
    /// </summary>
    public ValreRiaAppExternWindow()
    {
    }
  }
}
