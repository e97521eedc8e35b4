using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MITETOR.WebCommunity.Core.View.Controls;

namespace MITETOR.WebCommunity.Core.View
{
    /// <summary>
    /// Shows the loading view model's message while the work behind it runs.
    /// </summary>
    public class LoadingView : UserControl
    {
        public LoadingView()
        {
            var message = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            message.SetBinding(TextBlock.TextProperty, new Binding("Message"));
            Content = new ProgressIndicator { Content = message };
        }
    }
}
