/*
 * A user control tied to one MailTab; clicking its close button calls that tab's Close, so
 * AssignedTab must be set first.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalviDor.EmailClient
{

  public partial class ActionTab : UserControl
  {

    public MailTab AssignedTab { get; set; }



    public ActionTab()
    {

      InitializeComponent();
    }

    public ActionTab(MailTab tab)
    {

      AssignedTab = tab;

      InitializeComponent();
    }



    private void ButtonClose_Click(object sender, RoutedEventArgs e)
    {

      AssignedTab.Close();
    }

  }


}
