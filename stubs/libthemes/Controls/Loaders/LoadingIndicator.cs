// Stand-in for libthemes' LoadingIndicator: a small arc shown while IsActive is true.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace libthemes.Controls.Loaders
{
    public class LoadingIndicator : ContentControl
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(LoadingIndicator), new PropertyMetadata(false, OnIsActiveChanged));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private readonly Path arc;

        public LoadingIndicator()
        {
            Width = 40;
            Height = 40;
            IsHitTestVisible = false;
            arc = new Path
            {
                Data = Geometry.Parse("M 20,2 A 18,18 0 0 1 38,20"),
                StrokeThickness = 4,
                Width = 40,
                Height = 40
            };
            arc.SetResourceReference(Shape.StrokeProperty, "AccentColorBrush");
            Content = arc;
            Update();
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LoadingIndicator)d).Update();
        }

        private void Update()
        {
            arc.Visibility = IsActive ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
