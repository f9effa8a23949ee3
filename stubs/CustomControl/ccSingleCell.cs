// Stand-in for the CustomControl library: a cell that shows its ContentNo.
using System.Windows;
using System.Windows.Controls;

namespace CustomControl
{
    public class ccSingleCell : ContentControl
    {
        public static readonly DependencyProperty ContentNoProperty = DependencyProperty.Register("ContentNo", typeof(string), typeof(ccSingleCell),
            new PropertyMetadata(null, (d, e) => ((ccSingleCell)d).Content = e.NewValue));

        public string ContentNo
        {
            get { return (string)GetValue(ContentNoProperty); }
            set { SetValue(ContentNoProperty, value); }
        }
    }
}
