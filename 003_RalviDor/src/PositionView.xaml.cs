/*
 * Draws a playback position bar as a row of LED images, one per column of PositionGrid, with a
 * label row beneath. On Loaded the control creates the images and labels and registers each by
 * name, so later code looks them up with FindName. Setting SoundLength or SoundPosition picks a
 * time band and redraws the bar. LEDs covered by the sound turn blue, the rest show as empty, and
 * the LED at the current position turns red. Releasing the mouse on an LED or its label, or
 * touching a label, turns that column into a time and raises ButtonPressedEvent with
 * SetNewPosition.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace RalviDor
{
    /// <summary>
    /// Interaction logic for PositionView.xaml
    /// </summary>
    public partial class PositionView : UserControl
    {

        #region Events
        /// <summary>
        /// Subscribers get the action and its argument as text; for SetNewPosition the argument is
        /// the column index times PerPositionValue.
        /// </summary>
        public event ButtonPressedEventHandler ButtonPressedEvent;

        /// <summary>
        /// Actions a subscriber can be told about; within this control only SetNewPosition is
        /// raised.
        /// </summary>
        public enum ButtonType
        {
            SetNewPosition = 0,
            DeleteFile = 1,
            DeleteAudiotoBOF = 2,
            DeleteAudiotoEOF = 3
        }


        /// <summary>
        /// Carries the chosen action and its argument in public fields, set once by the
        /// constructor.
        /// </summary>
        public class ButtonPressedEventArgs : EventArgs
        {
            public ButtonType _buttonpressed;
            public string _value;
            public ButtonPressedEventArgs(ButtonType ButtonPressed, string Value)
            {
                _buttonpressed = ButtonPressed;
                _value = Value;
            }
        }

        public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

        /// <summary>
        /// Does nothing when no handler is attached; otherwise calls the handlers at once, with
        /// this control as sender.
        /// </summary>
        private void FireButtonPressed(ButtonType buttonPressed, string value)
        {
            if (ButtonPressedEvent != null)
            {
                ButtonPressedEventArgs args = new ButtonPressedEventArgs(buttonPressed, value);
                ButtonPressedEvent(this, args);
            }
        }
        #endregion

        /// <summary>
        /// Sound length in seconds, as the band thresholds and the minute label in ShowLengthBand
        /// show.
        /// </summary>
        private double _soundlength;
        /// <summary>
        /// Seconds each LED column stands for, set by ShowLengthBand as band length divided by
        /// column count.
        /// </summary>
        private int _perpositionvalue;
        public int PerPositionValue
        {
            get
            {
                return _perpositionvalue;
            }

            set
            {
                _perpositionvalue = value;
            }
        }

        public PositionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Playback position in milliseconds; ShowPosition divides it by 1000 before mapping it to
        /// a column.
        /// </summary>
        double _soundposition;
        public double SoundPosition
        {
            get
            {
                return _soundposition;
            }

            set
            {
                // Only a changed value redraws the whole bar, so repeated updates with the same
                // position do no work.
                if (_soundposition != value)
                {
                    _soundposition = value;
                    ConfigurePositionViewLength();
                }
            }
        }

        public double SoundLength
        {
            get
            {
                return _soundlength;
            }

            set
            {
                // A new length can move the bar into another band, so the whole bar is rebuilt.
                if (_soundlength != value)
                {
                    _soundlength = value;
                    ConfigurePositionViewLength();
                }
            }
        }

        string _formattedsoundposition;
        /// <summary>
        /// Text for the centre label, which SetFormattedTime reads from this property.
        /// </summary>
        public string FormattedSoundPosition
        {
            get
            {
                return _formattedsoundposition;
            }

            set
            {
                if (_formattedsoundposition != value)
                {
                    _formattedsoundposition = value;
                    // A value containing "--" is replaced by an empty string for the call below,
                    // while the field keeps the text as given.
                    if (value.IndexOf("--") >= 0)
                    {
                        value = "";
                    }
                    SetFormattedTime(value);
                }
            }
        }


        /// <summary>
        /// Only casts the sender to Image; no animation is started here.
        /// </summary>
        private void Position_MouseEnter(object sender, MouseEventArgs e)
        {


            //this is just to supress the warning, because an event have to be sent
            Image _oneImage = (Image)sender;

        }

        /// <summary>
        /// Animates a fisheye around one LED. The LED gets GrowImageFull, neighbours one column
        /// away get GrowImageQuartertonoon, two away GrowImageHalf and three away GrowImageQuarter.
        /// Each neighbour is skipped if it falls outside the grid; for index 1 of 30, only index 0
        /// is touched on the left.
        /// </summary>
        private void GrowPosition(Image _oneImage, MouseEventArgs e)
        {

            string _nametageimage = "";
            // The index is the text after the last underscore, so "ledEmpty_7" gives 7.
            string _indexString = _oneImage.Name.Substring(_oneImage.Name.LastIndexOf('_') + 1);
            int _index = Convert.ToInt32(_indexString);

            ((Storyboard)this.Resources["GrowImageFull"]).SetValue(Storyboard.TargetNameProperty, _oneImage.Name);
            ((Storyboard)this.Resources["GrowImageFull"]).Begin();

            //grow viertelimage left
            if (_index - 1 >= 0)
            {
                // The same storyboard is retargeted by name before each Begin, so the target must
                // be a name registered in UserControl_Loaded.
                _nametageimage = "ledEmpty_" + (_index - 1).ToString();
                ((Storyboard)this.Resources["GrowImageQuartertonoon"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["GrowImageQuartertonoon"]).Begin();
            }


            //grow viertelimage right
            if (_index + 1 < (PositionGrid.ColumnDefinitions.Count))
            {
                _nametageimage = "ledEmpty_" + (_index + 1).ToString();
                ((Storyboard)this.Resources["GrowImageQuartertonoon"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["GrowImageQuartertonoon"]).Begin();
            }

            //grow halfleft
            if (_index - 2 >= 0)
            {
                _nametageimage = "ledEmpty_" + (_index - 2).ToString();
                ((Storyboard)this.Resources["GrowImageHalf"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["GrowImageHalf"]).Begin();
            }

            //grow halfright
            if (_index + 2 < (PositionGrid.ColumnDefinitions.Count))
            {
                _nametageimage = "ledEmpty_" + (_index + 2).ToString();
                ((Storyboard)this.Resources["GrowImageHalf"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["GrowImageHalf"]).Begin();
            }

            //grow quarterleft
            if (_index - 3 >= 0)
            {
                _nametageimage = "ledEmpty_" + (_index - 3).ToString();
                ((Storyboard)this.Resources["GrowImageQuarter"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["GrowImageQuarter"]).Begin();
            }


            //grow quarterright
            if (_index + 3 < (PositionGrid.ColumnDefinitions.Count))
            {
                _nametageimage = "ledEmpty_" + (_index + 3).ToString();
                ((Storyboard)this.Resources["GrowImageQuarter"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["GrowImageQuarter"]).Begin();
            }
        }

        private void Position_MouseLeave(object sender, MouseEventArgs e)
        {
            //this is just to supress the warning, because an event have to be sent
            Image _oneImage = (Image)sender;

        }

        /// <summary>
        /// Starts ShrinkImage on the LED and on up to three neighbours each side, with the same
        /// bounds checks as GrowPosition.
        /// </summary>
        private void ShrinkPosition(Image _oneImage)
        {
            string _nametageimage = "";
            string _indexString = _oneImage.Name.Substring(_oneImage.Name.LastIndexOf('_') + 1);
            int _index = Convert.ToInt32(_indexString);

            ((Storyboard)this.Resources["ShrinkImage"]).SetValue(Storyboard.TargetNameProperty, _oneImage.Name);
            ((Storyboard)this.Resources["ShrinkImage"]).Begin();

            //shrink left 25%
            if (_index - 1 >= 0)
            {
                _nametageimage = "ledEmpty_" + (_index - 1).ToString();
                ((Storyboard)this.Resources["ShrinkImage"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["ShrinkImage"]).Begin();
            }


            //shrink right  25%
            if (_index + 1 < (PositionGrid.ColumnDefinitions.Count))
            {
                _nametageimage = "ledEmpty_" + (_index + 1).ToString();
                ((Storyboard)this.Resources["ShrinkImage"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["ShrinkImage"]).Begin();
            }

            //shrink left 50%
            if (_index - 2 >= 0)
            {
                _nametageimage = "ledEmpty_" + (_index - 2).ToString();
                ((Storyboard)this.Resources["ShrinkImage"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["ShrinkImage"]).Begin();
            }

            //shrink right  50%
            if (_index + 2 < (PositionGrid.ColumnDefinitions.Count))
            {
                _nametageimage = "ledEmpty_" + (_index + 2).ToString();
                ((Storyboard)this.Resources["ShrinkImage"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["ShrinkImage"]).Begin();
            }

            //shrink left 75%
            if (_index - 3 >= 0)
            {
                _nametageimage = "ledEmpty_" + (_index - 3).ToString();
                ((Storyboard)this.Resources["ShrinkImage"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["ShrinkImage"]).Begin();
            }


            //shrink right  75%
            if (_index + 3 < (PositionGrid.ColumnDefinitions.Count))
            {
                _nametageimage = "ledEmpty_" + (_index + 3).ToString();
                ((Storyboard)this.Resources["ShrinkImage"]).SetValue(Storyboard.TargetNameProperty, _nametageimage);
                ((Storyboard)this.Resources["ShrinkImage"]).Begin();
            }
        }

        /// <summary>
        /// Truncates to whole seconds. Under an hour it gives mm:ss, otherwise hh:mm:ss; 95 gives
        /// "01:35" and 3725 gives "01:02:05".
        /// </summary>
        private string FormattedPositionTime(double positionTime)
        {
            TimeSpan t = new TimeSpan(0, 0, (int)positionTime);
            if (positionTime >= 3600.0f)
            {
                return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.Hours, (int)t.Minutes, (int)t.Seconds);
            }
            else
            {
                return string.Format("{0:D2}:{1:D2}", (int)t.Minutes, (int)t.Seconds);
            }


        }


        private void Position_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void Position_MouseUp(object sender, MouseEventArgs e)
        {
            //this is just to supress the warning, because an event have to be sent

            Image _oneImage = (Image)sender;

            // Releasing the mouse over an LED seeks to that LED's column.
            SetNewPosition(_oneImage);
        }

        //update Position
        private void SetNewPosition(Image _oneImage)
        {
            // The index is the text after the first underscore; for names built as "ledEmpty_"
            // plus a number this is the same as the LastIndexOf form used elsewhere.
            string _indexString = _oneImage.Name.Substring(_oneImage.Name.IndexOf("_") + 1);
            int _index = Convert.ToInt16(_indexString);

            // With band 900 over 30 columns, each LED is 30 seconds, so LED 20 gives 600.
            int _volumepos = _index * _perpositionvalue;

            // Columns past the end of the sound raise nothing; with SoundLength 600, LED 21 gives
            // 630 and is ignored.
            if (_volumepos <= SoundLength)
            {
                FireButtonPressed(ButtonType.SetNewPosition, _volumepos.ToString());
            }


        }
        /// <summary>
        /// Picks the smallest band holding SoundLength: 300, 900, 1800, 3600, 7200, 14400 or 28800
        /// seconds, else 57600; 600 seconds gives 900. A length of zero or below also takes the
        /// last branch. Until UserControl_Loaded has created ledLabel_0, nothing is drawn.
        /// </summary>
        private void ConfigurePositionViewLength()
        {
            TextBlock endLabel = (TextBlock)this.FindName("ledLabel_0");
            if (endLabel != null)
            {
                if (SoundLength > 0 && SoundLength <= 300)
                {
                    ShowLengthBand(300);
                }
                else if (SoundLength > 0 && SoundLength <= 900)
                {
                    ShowLengthBand(900);
                }
                else if (SoundLength > 0 && SoundLength <= 30 * 60)
                {
                    ShowLengthBand(30 * 60);
                }
                else if (SoundLength > 0 && SoundLength <= 60 * 60)
                {
                    ShowLengthBand(60 * 60);
                }
                else if (SoundLength > 0 && SoundLength <= 120 * 60)
                {
                    ShowLengthBand(120 * 60);
                }
                else if (SoundLength > 0 && SoundLength <= 240 * 60)
                {
                    ShowLengthBand(240 * 60);
                }
                else if (SoundLength > 0 && SoundLength <= 480*60)
                {
                    ShowLengthBand(480*60);
                }
                else
                {
                    ShowLengthBand(960*60);
                }
            }
        }

       

        /// <summary>
        /// Rebuilds the whole bar for a band given in seconds: end labels, per-LED value, blue and
        /// empty LEDs, then the red position LED.
        /// </summary>
        private void ShowLengthBand(int lengthofBand)
        {
            TextBlock _tblock = (TextBlock)this.FindName("ledLabel_0");
            Grid.SetColumnSpan(_tblock, 3);
            _tblock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            _tblock.Margin = new System.Windows.Thickness(2, 2, 0, 0);
            _tblock.Text = "0";

            // Relies on the grid having at least 30 columns, so that ledLabel_29 exists to show
            // the band end.
            _tblock = (TextBlock)this.FindName("ledLabel_" + 29);
            _tblock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            Grid.SetColumnSpan(_tblock, 3);
            _tblock.Margin = new System.Windows.Thickness(0, 2, 2, 0);

            if (SoundLength > 0)
            {
                // The band end is shown in minutes; 900 seconds shows "15".
                int t = lengthofBand / 60;
                _tblock.Text = t.ToString();

            }
            else
            {
                // With no length, the end label reads "5" and every LED is drawn empty below.
                _tblock.Text = "5";
            }

            SetFormattedTime(FormattedSoundPosition);

            if (SoundLength > 0)
            {
                // Integer division: 900 seconds over 30 columns gives 30 seconds per LED.
                PerPositionValue = lengthofBand / PositionGrid.ColumnDefinitions.Count; //every per position is a volume 
                // Columns needed to cover the sound, rounded up; 610 seconds at 30 per LED gives
                // 21 blue LEDs, 0 to 20.
                int _bandused = (int)Math.Ceiling(SoundLength / PerPositionValue);

                int _countofvisible = _bandused;
                for (int i = 0; i <= _countofvisible - 1; i++)
                {
                    BitmapImage _circle = new BitmapImage();
                    _circle.BeginInit();
                    _circle.UriSource = new Uri("..\\..\\Images\\ValreRiaApp\\diode-blau.png", UriKind.Relative);
                    _circle.EndInit();
                    Image _visible = (Image)this.FindName("ledEmpty_" + i.ToString());
                    _visible.Source = _circle;
                    _visible.Visibility = System.Windows.Visibility.Visible;

                }

                // Starts where the blue loop stopped, so every column gets exactly one image.
                for (int i = _bandused; i <= PositionGrid.ColumnDefinitions.Count - 1; i++)
                {
                    BitmapImage _circle = new BitmapImage();
                    _circle.BeginInit();
                    _circle.UriSource = new Uri("..\\..\\Images\\ValreRiaApp\\diode-leer.png", UriKind.Relative);
                    _circle.EndInit();
                    Image _visible = (Image)this.FindName("ledEmpty_" + i.ToString());
                    _visible.Source = _circle;
                    _visible.Visibility = System.Windows.Visibility.Visible;

                }



                // Runs after both loops, so the red LED replaces the blue or empty image of one
                // column.
                ShowPosition(PerPositionValue);
            }
            else
            {
                for (int i = 0; i <= PositionGrid.ColumnDefinitions.Count - 1; i++)
                {
                    BitmapImage _circle = new BitmapImage();
                    _circle.BeginInit();
                    _circle.UriSource = new Uri("..\\..\\Images\\ValreRiaApp\\diode-leer.png", UriKind.Relative);
                    _circle.EndInit();
                    Image _visible = (Image)this.FindName("ledEmpty_" + i.ToString());
                    _visible.Source = _circle;
                    _visible.Visibility = System.Windows.Visibility.Visible;

                }
            }

        }

        private void ShowPosition(int perpositionview)
        {
            if (SoundLength > 0)
            {
                // Milliseconds to seconds, then to a column; 95000 ms at 30 seconds per LED gives
                // floor(3.17) = 3.
                int _position = (int)Math.Floor(SoundPosition / 1000 / perpositionview);
                // A position at or past the band end still lights the last LED.
                _position = Math.Min(_position, PositionGrid.ColumnDefinitions.Count - 1);
                BitmapImage _circle = new BitmapImage();
                _circle.BeginInit();
                _circle.UriSource = new Uri("..\\..\\Images\\ValreRiaApp\\diode-rot.png", UriKind.Relative);
                _circle.EndInit();
                Image _visible = (Image)this.FindName("ledEmpty_" + _position.ToString());
                _visible.Source = _circle;
                _visible.Visibility = System.Windows.Visibility.Visible;
                SetFormattedTime(FormattedSoundPosition);

                // The time text element shows the position in seconds, formatted; 95000 ms shows
                // "01:35".
                formattedPositionTime.Text = FormattedPositionTime(SoundPosition / 1000);
            }
        }

        /// <summary>
        /// Writes the FormattedSoundPosition property into ledLabel_12, centres it across six
        /// columns, sets its z-order to 0 and hides it. Before UserControl_Loaded the label does
        /// not exist, and nothing happens.
        /// </summary>
        private void SetFormattedTime(string formattedTime)
        {
            TextBlock _tblock = (TextBlock)this.FindName("ledLabel_" + 12);
            if (_tblock != null)
            {
                _tblock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                Grid.SetColumnSpan(_tblock, 6);
                _tblock.Text = FormattedSoundPosition;
                int _zindex = (int)_tblock.GetValue(Panel.ZIndexProperty);
                _tblock.SetValue(Panel.ZIndexProperty, 0);
                _tblock.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void PositionView_Control_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        public void LeaveControl()
        {

        }

        /// <summary>
        /// Each label's Tag holds its column index, so the label maps to the LED above it. Marking
        /// the touch handled stops WPF from promoting it to mouse events, so MouseLeftButtonUp does
        /// not send the same position again.
        /// </summary>
        private void txtblock_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            TextBlock _tblock = (TextBlock)sender;

            Image _oneImage = (Image)this.FindName("ledEmpty_" + _tblock.Tag.ToString());

            SetNewPosition(_oneImage);
           
        }

        /// <summary>
        /// Same seek as the touch handler, for a left mouse release on a label.
        /// </summary>
        private void txtblock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock _tblock = (TextBlock)sender;
            Image _oneImage = (Image)this.FindName("ledEmpty_" + _tblock.Tag.ToString());
            SetNewPosition(_oneImage);
        }

        private void txtblock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void txtblock_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock _tblock = (TextBlock)sender;

            Image _oneImage = (Image)this.FindName("ledEmpty_" + _tblock.Tag.ToString());

        }

        private void txtblock_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock _tblock = (TextBlock)sender;

            Image _oneImage = (Image)this.FindName("ledEmpty_" + _tblock.Tag.ToString());

        }

        /// <summary>
        /// For each grid column, creates an Image named ledEmpty_i in row 0 and a TextBlock named
        /// ledLabel_i in row 1. Each TextBlock's Tag holds i and its mouse and touch handlers are
        /// wired here. Both are registered by name so FindName finds them, and the bar is then
        /// drawn.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Do some init.


            //add faded bitmaps
            for (int i = 0; i < (PositionGrid.ColumnDefinitions.Count); i++)
            {
                Image _leereimage = new Image();
                this.RegisterName("ledEmpty_" + i.ToString(), _leereimage);
                _leereimage.Name = "ledEmpty_" + i.ToString();
                Grid.SetColumn(_leereimage, i);
                Grid.SetRow(_leereimage, 0);
                this.RegisterName(_leereimage.Name, _leereimage);
                PositionGrid.Children.Add(_leereimage);


                TextBlock _tblock = new TextBlock();
                _tblock.Name = "ledLabel_" + i.ToString();

                _tblock.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    _tblock.Margin = new System.Windows.Thickness(0, 2, 0, 0);
                _tblock.FontSize = 9;
                _tblock.Foreground = new SolidColorBrush(Colors.White);


                _tblock.MouseEnter += new MouseEventHandler(txtblock_MouseEnter);
                _tblock.MouseLeave += new MouseEventHandler(txtblock_MouseLeave);
                _tblock.MouseLeftButtonDown += new MouseButtonEventHandler(txtblock_MouseLeftButtonDown);
                _tblock.MouseLeftButtonUp += new MouseButtonEventHandler(txtblock_MouseLeftButtonUp);
                _tblock.PreviewTouchDown += new EventHandler<TouchEventArgs>(txtblock_PreviewTouchDown);

                // Placeholder text; ShowLengthBand and SetFormattedTime later set the text of
                // labels 0, 29 and 12.
                _tblock.Text = "       ";
                _tblock.Tag = i.ToString();
                Grid.SetColumn(_tblock, i);
                Grid.SetRow(_tblock, 1);
                this.RegisterName(_tblock.Name, _tblock);
                PositionGrid.Children.Add(_tblock);

            }

            // Applies any SoundLength and SoundPosition set before loading, when
            // ConfigurePositionViewLength returned early because the labels did not exist yet.
            ConfigurePositionViewLength();
        }
    }

}
