// Stand-in for the MahApps.Metro controls (MetroWindow, WindowCommands, FlyoutsControl, Flyout,
// ToggleSwitch): the MahApps.Metro package is not served here, so this small plain-WPF version
// holds only what the MediaSync client uses.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls.Dialogs")]

namespace MahApps.Metro.Controls
{
    public enum Position
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// A window that shows its RightWindowCommands at the top right and its Flyouts over the
    /// right side of its content.
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty RightWindowCommandsProperty = DependencyProperty.Register(
            nameof(RightWindowCommands), typeof(WindowCommands), typeof(MetroWindow), new PropertyMetadata(null, OnPartChanged));

        public static readonly DependencyProperty FlyoutsProperty = DependencyProperty.Register(
            nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow), new PropertyMetadata(null, OnPartChanged));

        private readonly Grid root = new Grid();
        private readonly ContentControl commandsHost = new ContentControl();
        private readonly ContentControl contentHost = new ContentControl();
        private readonly ContentControl flyoutsHost = new ContentControl();

        public MetroWindow()
        {
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition());

            commandsHost.HorizontalAlignment = HorizontalAlignment.Right;
            contentHost.Focusable = false;
            commandsHost.Focusable = false;
            flyoutsHost.Focusable = false;
            Grid.SetRow(contentHost, 1);
            Grid.SetRow(flyoutsHost, 1);

            root.Children.Add(commandsHost);
            root.Children.Add(contentHost);
            root.Children.Add(flyoutsHost);
        }

        public WindowCommands RightWindowCommands
        {
            get { return (WindowCommands)GetValue(RightWindowCommandsProperty); }
            set { SetValue(RightWindowCommandsProperty, value); }
        }

        public FlyoutsControl Flyouts
        {
            get { return (FlyoutsControl)GetValue(FlyoutsProperty); }
            set { SetValue(FlyoutsProperty, value); }
        }

        /// <summary>
        /// After XAML has set all properties, the window's own content moves into the host grid.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            WrapContent();
        }

        /// <summary>
        /// Content set later from code is wrapped once the current change has finished.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (IsInitialized && newContent != root)
            {
                Dispatcher.BeginInvoke(new Action(WrapContent));
            }
        }

        private void WrapContent()
        {
            var content = Content;
            if (content == root)
            {
                return;
            }

            // The window must let go of the content before the host can take it.
            Content = root;
            contentHost.Content = content;
        }

        private static void OnPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (MetroWindow)d;
            window.commandsHost.Content = window.RightWindowCommands;
            window.flyoutsHost.Content = window.Flyouts;
        }
    }

    /// <summary>
    /// The buttons shown in the window's title area, laid out in a row.
    /// </summary>
    public class WindowCommands : ItemsControl
    {
        public WindowCommands()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }
    }

    /// <summary>
    /// Holds the window's flyouts; they share one cell so an open flyout lies over the others.
    /// </summary>
    public class FlyoutsControl : ItemsControl
    {
        public FlyoutsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }
    }

    /// <summary>
    /// A panel docked to one side that shows its content only while IsOpen is true.
    /// </summary>
    public class Flyout : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(Flyout), new FrameworkPropertyMetadata(false, OnIsOpenChanged));

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(Position), typeof(Flyout), new PropertyMetadata(Position.Left, OnPositionChanged));

        public Flyout()
        {
            // ContentControl draws no background of its own, so a bordered template is set here.
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(MarginProperty, new TemplateBindingExtension(PaddingProperty));
            border.AppendChild(presenter);
            Template = new ControlTemplate(typeof(Flyout)) { VisualTree = border };

            Background = SystemColors.WindowBrush;
            BorderBrush = SystemColors.ActiveBorderBrush;
            BorderThickness = new Thickness(1);
            Visibility = Visibility.Collapsed;
            UpdatePosition();
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public Position Position
        {
            get { return (Position)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var flyout = (Flyout)d;
            flyout.Visibility = flyout.IsOpen ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Flyout)d).UpdatePosition();
        }

        private void UpdatePosition()
        {
            var side = Position == Position.Left || Position == Position.Right;
            HorizontalAlignment = Position == Position.Left ? HorizontalAlignment.Left
                : Position == Position.Right ? HorizontalAlignment.Right
                : HorizontalAlignment.Stretch;
            VerticalAlignment = Position == Position.Top ? VerticalAlignment.Top
                : Position == Position.Bottom ? VerticalAlignment.Bottom
                : VerticalAlignment.Stretch;
            MinWidth = side ? 300 : 0;
            MinHeight = side ? 0 : 150;
        }
    }

    /// <summary>
    /// An on/off switch, shown as a check box, that raises IsCheckedChanged whenever IsChecked
    /// changes.
    /// </summary>
    public class ToggleSwitch : CheckBox
    {
        public event EventHandler IsCheckedChanged;

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            IsCheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            IsCheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnIndeterminate(RoutedEventArgs e)
        {
            base.OnIndeterminate(e);
            IsCheckedChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
