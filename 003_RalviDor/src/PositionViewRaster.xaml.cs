/*
 * Draws a strip of LED images, one per column of PositionGrid, that shows how much of a sound's
 * length is filled and where the current position lies. It also turns clicks or touches on a LED's
 * label into a requested seek time. UserControl_Loaded creates an Image named ledEmpty_i and a
 * TextBlock named ledLabel_i for each column and registers the names, so every later lookup uses
 * FindName with those strings. Changing SoundLength or SoundPosition calls
 * ConfigurePositionViewLength, which picks a time band; ShowLengthBand then repaints every LED and
 * ShowPosition marks one red. SetNewPosition converts a LED index back to seconds and raises
 * ButtonPressedEvent.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace RalviDor
{
  public partial class PositionViewRaster : UserControl
  {
    /// <summary>
    /// Sound length, compared against band lengths in seconds; changing it redraws the strip.
    /// </summary>
    private double _soundlength;
    private double _soundposition;
    private string _formattedsoundposition;
    /// <summary>
    /// Seconds covered by each LED, set by ShowLengthBand as the band divided by the column count;
    /// it stays 0 until a positive length has been drawn.
    /// </summary>
    private int _perpositionvalue = 0;
    
    public PositionViewRaster()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Raised by SetNewPosition, with the requested time as a string of whole seconds in the event
    /// args.
    /// </summary>
    public event ButtonPressedEventHandler ButtonPressedEvent;

    /// <summary>
    /// Does nothing when no handler is attached.
    /// </summary>
    private void FireButtonPressed(ButtonType buttonPressed, string value)
    {
      if (ButtonPressedEvent != null)
      {
        ButtonPressedEventArgs ev = new ButtonPressedEventArgs(buttonPressed, value);
        ButtonPressedEvent(this, ev);
      }
    }
 
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
 
    public enum ButtonType
    {
      SetNewPosition,
      DeleteFile,
      DeleteAudiotoBOF,
      DeleteAudiotoEOF
    }
   
    /// <summary>
    /// Carries the requested action and its value as a string; both are public fields set by the
    /// constructor.
    /// </summary>
    public class ButtonPressedEventArgs : System.EventArgs
    {
      public ButtonType _buttonpressed;
      public string _value;
     
      public ButtonPressedEventArgs(ButtonType ButtonPressed, string Value)
      { _buttonpressed = ButtonPressed; _value = Value; }
    }


    private void Position_MouseEnter(object sender, MouseEventArgs e)
    {
      Image _oneImage = (Image)sender;
    }

    /// <summary>
    /// Plays the Full storyboard on the given LED and smaller ones on up to three neighbours on
    /// each side: Quartertonoon at distance 1, Half at 2 and Quarter at 3. The column-count checks
    /// skip neighbours past either end of the grid.
    /// </summary>
    private void GrowPosition(Image _oneImage, MouseEventArgs e)
    {
      string _imageName = "";

      // Takes the digits after the last underscore, so "ledEmpty_7" gives 7; a name without digits
      // there makes Convert.ToInt32 throw.
      string _x = _oneImage.Name.Substring(_oneImage.Name.LastIndexOf('_') + 1);
      int _position = Convert.ToInt32(_x);

      // A single storyboard resource is retargeted by name before each Begin, so the target name
      // must already be registered in this control's name scope, which UserControl_Loaded does.
      Storyboard _oneStoryBoard = (Storyboard)this.Resources["GrowImageFull"];
      _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _oneImage.Name);
      _oneStoryBoard.Begin();

      if (_position - 1 >= 0)
      {
        _imageName = "ledEmpty_" + (_position - 1).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["GrowImageQuartertonoon"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }

      if (_position + 1 < PositionGrid.ColumnDefinitions.Count)
      {
        _imageName = "ledEmpty_" + (_position + 1).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["GrowImageQuartertonoon"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }

      if (_position - 2 >= 0)
      {
        _imageName = "ledEmpty_" + (_position - 2).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["GrowImageHalf"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }

      if (_position + 2 < PositionGrid.ColumnDefinitions.Count)
      {
        _imageName = "ledEmpty_" + (_position + 2).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["GrowImageHalf"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }

      if (_position - 3 >= 0)
      {
        _imageName = "ledEmpty_" + (_position - 3).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["GrowImageQuarter"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }

      if (_position + 3 < PositionGrid.ColumnDefinitions.Count)
      {
        _imageName = "ledEmpty_" + (_position + 3).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["GrowImageQuarter"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }
    }

    private void Position_MouseLeave(object sender, MouseEventArgs e)
    {
      Image _oneImage = (Image)sender;
    }

    /// <summary>
    /// Reverses GrowPosition by playing the ShrinkImage storyboard on the LED and the same six
    /// neighbours, with the same bounds checks.
    /// </summary>
    private void ShrinkPosition(Image _oneImage)
    {
      string _imageName = "";

      string _x = _oneImage.Name.Substring(_oneImage.Name.LastIndexOf('_') + 1);
      int _position = Convert.ToInt32(_x);

      Storyboard _oneStoryBoard = (Storyboard)this.Resources["ShrinkImage"];
      _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _oneImage.Name);
      _oneStoryBoard.Begin();

      if (_position - 1 >= 0)
      {
        _imageName = "ledEmpty_" + (_position - 1).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["ShrinkImage"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }

      if (_position + 1 < PositionGrid.ColumnDefinitions.Count)
      {
        _imageName = "ledEmpty_" + (_position + 1).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["ShrinkImage"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }

      if (_position - 2 >= 0)
      {
        _imageName = "ledEmpty_" + (_position - 2).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["ShrinkImage"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }

      if (_position + 2 < PositionGrid.ColumnDefinitions.Count)
      {
        _imageName = "ledEmpty_" + (_position + 2).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["ShrinkImage"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }

      if (_position - 3 >= 0)
      {
        _imageName = "ledEmpty_" + (_position - 3).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["ShrinkImage"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }

      if (_position + 3 < PositionGrid.ColumnDefinitions.Count)
      {
        _imageName = "ledEmpty_" + (_position + 3).ToString();
        _oneStoryBoard = (Storyboard)this.Resources["ShrinkImage"];
        _oneStoryBoard.SetValue(Storyboard.TargetNameProperty, _imageName);
        _oneStoryBoard.Begin();
      }
    }

    /// <summary>
    /// Truncates to whole seconds and shows hours only from one hour upward: 125.7 gives "02:05"
    /// and 3725 gives "01:02:05".
    /// </summary>
    private string FormattedPositionTime(double positionTime)
    {
      TimeSpan aTimeSpan = new TimeSpan(0, 0, (int)positionTime);
      if (positionTime >= 3600)
      { return string.Format("{0:D2}:{1:D2}:{2:D2}", aTimeSpan.Hours, aTimeSpan.Minutes, aTimeSpan.Seconds); }
      else
        return string.Format("{0:D2}:{1:D2}", aTimeSpan.Minutes, aTimeSpan.Seconds);
    }
    
    private void Position_MouseDown(object sender, MouseEventArgs e)
    {
    }
    
    private void Position_MouseUp(object sender, MouseEventArgs e)
    {
      System.Windows.Controls.Image _oneImage = (System.Windows.Controls.Image)sender;

      SetNewPosition(_oneImage);
    }

    /// <summary>
    /// Maps a LED to the start of its time slice and asks listeners to seek there if that time lies
    /// within the sound. With PerPositionValue 30 and SoundLength 600, LED 4 gives 120, which is
    /// raised as "120"; LED 25 gives 750, which is above 600, so nothing is raised.
    /// </summary>
    private void SetNewPosition(System.Windows.Controls.Image _oneImage)
    {
      int _positionvalue;
      int _ledrotindex;

      _positionvalue = System.Convert.ToInt16(_oneImage.Name.Substring(_oneImage.Name.IndexOf("_") + 1));
      _ledrotindex = _positionvalue * PerPositionValue;
      if (_ledrotindex <= SoundLength)
      { FireButtonPressed(PositionViewRaster.ButtonType.SetNewPosition, _ledrotindex.ToString()); }
    }

    /// <summary>
    /// Builds two rows per grid column, an LED image in row 0 and a small clickable label in row 1,
    /// so the column count defined in XAML sets the number of LEDs.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      for (int index = 0; index < PositionGrid.ColumnDefinitions.Count; index++)
      {
        System.Windows.Controls.Image _oneImage = new System.Windows.Controls.Image();
        // Registering the names in this control's scope lets FindName and storyboard TargetName
        // find elements that are created in code.
        this.RegisterName("ledEmpty_" + index.ToString(), _oneImage);

        _oneImage.Name = "ledEmpty_" + index.ToString();
        Grid.SetColumn(_oneImage, index);
        Grid.SetRow(_oneImage, 0);
        this.RegisterName(_oneImage.Name, _oneImage);
        PositionGrid.Children.Add(_oneImage);

        TextBlock _oneTextblock = new TextBlock();
        _oneTextblock.Name = "ledLabel_" + index.ToString();
        _oneTextblock.VerticalAlignment = System.Windows.VerticalAlignment.Top;
        _oneTextblock.Margin = new System.Windows.Thickness(0, 2, 0, 0);
        _oneTextblock.FontSize = 9;
        _oneTextblock.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
        _oneTextblock.MouseEnter += new MouseEventHandler(txtblock_MouseEnter);
        _oneTextblock.MouseLeave += new MouseEventHandler(txtblock_MouseLeave);
        _oneTextblock.MouseLeftButtonDown += new MouseButtonEventHandler(txtblock_MouseLeftButtonDown);
        _oneTextblock.MouseLeftButtonUp += new MouseButtonEventHandler(txtblock_MouseLeftButtonUp);
        _oneTextblock.PreviewTouchDown +=new EventHandler<System.Windows.Input.TouchEventArgs>(txtblock_PreviewTouchDown);
        _oneTextblock.Text = "       ";
        // The column index kept in Tag lets the label handlers find the matching ledEmpty image.
        _oneTextblock.Tag = index.ToString();
        Grid.SetColumn(_oneTextblock, index);
        Grid.SetRow(_oneTextblock, 1);
        this.RegisterName(_oneTextblock.Name, _oneTextblock);
        PositionGrid.Children.Add(_oneTextblock);
      }

      // The labels exist only from this point, so a length or position set before loading is drawn
      // here.
      ConfigurePositionViewLength();
    }

    private void txtblock_PreviewTouchDown(object sender, TouchEventArgs e)
    {
      // Marks the touch as handled so it routes no further, then seeks the same way a mouse
      // release does.
      e.Handled = true;
      TextBlock _oneTextblock = (TextBlock)sender;
      Image _oneImage = (Image)this.FindName("ledEmpty_" + _oneTextblock.Tag.ToString());

      SetNewPosition(_oneImage);
    }
    private void txtblock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      TextBlock _oneTextblock = (TextBlock)sender;
      Image _oneImage = (Image)this.FindName("ledEmpty_" + _oneTextblock.Tag.ToString());

      SetNewPosition(_oneImage);
    }

    private void txtblock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
    }

    private void txtblock_MouseLeave(object sender, MouseEventArgs e)
    {
      TextBlock _oneTextblock = (TextBlock)sender;
      Image _oneImage = (Image)this.FindName("ledEmpty_" + _oneTextblock.Tag.ToString());
    }

    private void txtblock_MouseEnter(object sender, MouseEventArgs e)
    {
      TextBlock _oneTextblock = (TextBlock)sender;
      Image _oneImage = (Image)this.FindName("ledEmpty_" + _oneTextblock.Tag.ToString());
    }

    /// <summary>
    /// Chooses the smallest of 300, 900, 1800, 3600, 7200, 14400 or 28800 seconds that holds
    /// SoundLength, so a length of 600 selects 900. Longer sounds, and a length of zero or less,
    /// fall through to 57600. Nothing is drawn while ledLabel_0 does not exist, that is, before
    /// UserControl_Loaded has run.
    /// </summary>
    private void ConfigurePositionViewLength()
    {
      TextBlock _oneLabel = (TextBlock)FindName("ledLabel_" + 0);
      if (_oneLabel != null)
      {
        if ((SoundLength > 0) && (SoundLength <= 300))
        { ShowLengthBand(300); }
        else
          if ((SoundLength > 0) && (SoundLength <= 900))
        { ShowLengthBand(900); }
        else
          if ((SoundLength > 0) && (SoundLength <= 1800))
        { ShowLengthBand(1800); }
        else
          if ((SoundLength > 0) && (SoundLength <= 3600))
        { ShowLengthBand(3600); }
        else
          if ((SoundLength > 0) && (SoundLength <= 7200))
        { ShowLengthBand(7200); }
        else
         if ((SoundLength > 0) && (SoundLength <= 14400))
        { ShowLengthBand(14400); }
        else
         if ((SoundLength > 0) && (SoundLength <= 28800))
        { ShowLengthBand(28800); }
        else
        { ShowLengthBand(57600); }
      }
    }

    /// <summary>
    /// Repaints the whole strip for a band: labels at both ends, blue LEDs across the sound's
    /// length, empty LEDs after it, then the red position LED. Every LED gets a fresh bitmap on
    /// each call, which clears the previous red marker.
    /// </summary>
    private void ShowLengthBand(int lengthofBand)
    {
      TextBlock _oneLabel;

      _oneLabel = (TextBlock)FindName("ledLabel_0");
      Grid.SetColumnSpan(_oneLabel, 3);
      _oneLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
      _oneLabel.Margin = new System.Windows.Thickness(2, 2, 0, 0);
      _oneLabel.Text = "0";

      // Needs a ledLabel_29, so the grid must have at least 30 columns, or FindName returns null
      // here.
      _oneLabel = (TextBlock)FindName("ledLabel_" + 29);
      _oneLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
      Grid.SetColumnSpan(_oneLabel, 3);
      _oneLabel.Margin = new System.Windows.Thickness(0, 2, 2, 0);

      if (SoundLength > 0)
      {
        // The right-hand label shows the band in minutes, so 900 gives "15"; with no positive
        // length it shows "5".
        int _seconds = lengthofBand / 60;
        _oneLabel.Text = _seconds.ToString();
      }
      else
        _oneLabel.Text = "5";

      SetFormattedTime(FormattedSoundPosition);

      if (SoundLength > 0)
      {
        // Integer division: with 30 columns, a 900-second band gives 30 seconds per LED. A
        // 600-second sound then gives ceil(600 / 30) = 20, so LEDs 0 to 19 turn blue and LEDs 20
        // to 29 stay empty.
        PerPositionValue = (int)(lengthofBand / PositionGrid.ColumnDefinitions.Count);
        int lastgreyimage = (int)Math.Ceiling(SoundLength / PerPositionValue);

        for (int index = 0; index <= lastgreyimage - 1; index++)
        {
          BitmapImage _oneBitmap = new BitmapImage();
          _oneBitmap.BeginInit();
          _oneBitmap.UriSource = new Uri(@"..\..\Images\ValreRiaApp\diode-blau.png", UriKind.Relative);
          _oneBitmap.EndInit();
          Image _oneImage = (Image)this.FindName("ledEmpty_" + index.ToString());
          _oneImage.Source = _oneBitmap;
          _oneImage.Visibility = System.Windows.Visibility.Visible;
        }

        for (int index = lastgreyimage; index <= PositionGrid.ColumnDefinitions.Count - 1; index++)
        {
          BitmapImage _oneBitmap = new BitmapImage();
          _oneBitmap.BeginInit();
          _oneBitmap.UriSource = new Uri(@"..\..\Images\ValreRiaApp\diode-leer.png", UriKind.Relative);
          _oneBitmap.EndInit();
          Image _oneImage = (Image)this.FindName("ledEmpty_" + index.ToString());
          _oneImage.Source = _oneBitmap;
          _oneImage.Visibility = System.Windows.Visibility.Visible;
        }

        ShowPosition(PerPositionValue);
      }
      else
      {
        // Without a positive length, every LED is shown empty and PerPositionValue keeps its
        // previous value.
        for (int index = 0; index <= PositionGrid.ColumnDefinitions.Count - 1; index++)
        {
          BitmapImage _oneBitmap = new BitmapImage();
          _oneBitmap.BeginInit();
          _oneBitmap.UriSource = new Uri(@"..\..\Images\ValreRiaApp\diode-leer.png", UriKind.Relative);
          _oneBitmap.EndInit();
          Image _oneImage = (Image)this.FindName("ledEmpty_" + index.ToString());
          _oneImage.Source = _oneBitmap;
          _oneImage.Visibility = System.Windows.Visibility.Visible;
        }
      }
    }

    /// <summary>
    /// Turns one LED red for the current position, treating SoundPosition as milliseconds, and
    /// writes the position as text into formattedPositionTime.
    /// </summary>
    private void ShowPosition(int perpositionview)
    {
      if (SoundLength > 0)
      {
        // A SoundPosition of 125000 with 30 seconds per LED gives floor(125 / 30) = 4. The
        // Math.Min clamp keeps positions past the end of the band on the last LED.
        int ledposition = Math.Min((int)Math.Floor((SoundPosition / 1000) / perpositionview), PositionGrid.ColumnDefinitions.Count - 1);

        BitmapImage _oneBitmap = new BitmapImage();
        _oneBitmap.BeginInit();
        _oneBitmap.UriSource = new Uri(@"..\..\Images\ValreRiaApp\diode-rot.png", UriKind.Relative);
        _oneBitmap.EndInit();
        Image _oneImage = (Image)this.FindName("ledEmpty_" + ledposition.ToString());
        _oneImage.Source = _oneBitmap;
        _oneImage.Visibility = System.Windows.Visibility.Visible;

        SetFormattedTime(FormattedSoundPosition);
        formattedPositionTime.Text = FormattedPositionTime((SoundPosition / 1000));
      }
    }

    /// <summary>
    /// Centres ledLabel_12 across six columns, fills it from FormattedSoundPosition, sets its
    /// z-index to 0 and hides it; it does nothing before the labels exist.
    /// </summary>
    private void SetFormattedTime(string formattedTime)
    {
      TextBlock _oneLabel = (TextBlock)FindName("ledLabel_" + 12);
      if (_oneLabel != null)
      {
        _oneLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        Grid.SetColumnSpan(_oneLabel, 6);
        _oneLabel.Text = FormattedSoundPosition;
        long zIndex = (int)_oneLabel.GetValue(Panel.ZIndexProperty);

        _oneLabel.SetValue(Panel.ZIndexProperty, 0);
        _oneLabel.Visibility = System.Windows.Visibility.Hidden;
      }
    }
    
    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Recomputed by ShowLengthBand whenever a positive length is drawn, so a value set from
    /// outside lasts only until the next redraw.
    /// </summary>
    public int PerPositionValue
    {
      get { return _perpositionvalue; }
      set { _perpositionvalue = value; }
    }

    public double SoundPosition
    {
      get { return _soundposition; }
      set 
      { 
        if (_soundposition != value) 
        { 
          _soundposition = value;
          ConfigurePositionViewLength();
        }
      }
    }

    public double SoundLength
    {
      get { return _soundlength; }
      set 
      {
        if (_soundlength != value)
        {
          _soundlength = value;
          ConfigurePositionViewLength();
        }
      }
    }

    /// <summary>
    /// Stores the text and refreshes the label only when the value changes; a changed value must be
    /// non-null because IndexOf is called on it.
    /// </summary>
    public string FormattedSoundPosition
    {
      get { return _formattedsoundposition; }
      set
      {
        if (_formattedsoundposition != value)
        {
          _formattedsoundposition = value;
          // A value containing "--" is replaced with an empty string in the local copy passed to
          // SetFormattedTime.
          if (value.IndexOf("--")>=0)
          { value = ""; }
          
          SetFormattedTime(value);
        }
      }
    }
  }
}
