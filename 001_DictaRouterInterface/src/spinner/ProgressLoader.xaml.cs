using System.Windows.Controls;

namespace DictaRouterInterface.spinner
{
    /// <summary>
    /// The busy indicator shown while a mail account or the subscription is checked.
    /// </summary>
    public partial class ProgressLoader : UserControl
    {
        public ProgressLoader()
        {
            // This loads the control's XAML; without it the control stays empty.
            InitializeComponent();
        }
    }
}
