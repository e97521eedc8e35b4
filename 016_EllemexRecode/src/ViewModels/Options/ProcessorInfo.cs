using System.Windows;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// A processor in the options' CPU affinity page; IsEnabled says whether jobs may use it.
    /// </summary>
    public class ProcessorInfo : DependencyObject
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(ProcessorInfo), new PropertyMetadata(false));

        public string Name { get; set; }
        public int Index { get; set; }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }
    }
}
