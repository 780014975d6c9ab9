/*
 * WPF user control that offers its host two hooks: ProcessingKey, an event whose handler returns a
 * reply, and PropertyChanged for data binding.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Web.Services;
using System.Web.Services.Description;
using System.Xml.Serialization;

namespace RalviDor
{
  /// <summary>
  /// Interaction logic for ucWFPosition.xaml
  /// </summary>
  public partial class ucWFPosition : UserControl, INotifyPropertyChanged
  {
    public ucWFPosition()
    {
      InitializeComponent();
    }

    public event ProcessingPositionKeyDel ProcessingKey;

    /// <summary>
    /// Returns whatever the subscribed handler returns, or null when none is attached; with several
    /// subscribers, the delegate yields the last one's result.
    /// </summary>
    protected object OnProcessingKey(ProcessingDNPositionKeys processKey, object subKey, object keyValue)
    {
      ProcessingPositionKeyDel handler = this.ProcessingKey;
      if (handler != null)
      { return handler(processKey, subKey, keyValue); }

      return null;
    }

    #region PropertyChanged

    // General event to notify that same property of this object instance changed.
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Does nothing when no binding or handler is listening.
    /// </summary>
    private void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, e);
      }
    }
    #endregion
  }
}
