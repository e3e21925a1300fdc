// Stand-in for Hardcodet.NotifyIcon.Wpf's TaskbarIcon: the Hardcodet.NotifyIcon.Wpf package is not
// served here, so this small element shows tray balloons through System.Windows.Forms.NotifyIcon.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// An invisible element that owns a tray icon, created on the first balloon and removed when
    /// the element is unloaded or the dispatcher shuts down.
    /// </summary>
    public class TaskbarIcon : FrameworkElement
    {
        private const int BalloonTimeout = 5000;
        private System.Windows.Forms.NotifyIcon notifyIcon;

        public TaskbarIcon()
        {
            Visibility = Visibility.Collapsed;
            Unloaded += (sender, e) => DisposeIcon();
            Dispatcher.ShutdownStarted += (sender, e) => DisposeIcon();
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            if (notifyIcon == null)
            {
                notifyIcon = new System.Windows.Forms.NotifyIcon();
                notifyIcon.Icon = System.Drawing.SystemIcons.Application;
                notifyIcon.Visible = true;
            }

            // NotifyIcon refuses an empty balloon text, so an empty message becomes a space.
            var text = string.IsNullOrEmpty(message) ? " " : message;
            notifyIcon.ShowBalloonTip(BalloonTimeout, title ?? string.Empty, text, ToToolTipIcon(symbol));
        }

        private static System.Windows.Forms.ToolTipIcon ToToolTipIcon(BalloonIcon symbol)
        {
            switch (symbol)
            {
                case BalloonIcon.Info:
                    return System.Windows.Forms.ToolTipIcon.Info;
                case BalloonIcon.Warning:
                    return System.Windows.Forms.ToolTipIcon.Warning;
                case BalloonIcon.Error:
                    return System.Windows.Forms.ToolTipIcon.Error;
                default:
                    return System.Windows.Forms.ToolTipIcon.None;
            }
        }

        private void DisposeIcon()
        {
            if (notifyIcon != null)
            {
                notifyIcon.Visible = false;
                notifyIcon.Dispose();
                notifyIcon = null;
            }
        }
    }
}
