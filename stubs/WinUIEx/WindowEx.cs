// Stand-in for the WinUIEx package (WindowEx), which no registry here serves.
// Written from the app's callers: MainWindow is a <winex:WindowEx> that sets IsTitleBarVisible, Width and Height.
using System;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;
using Windows.Graphics;

namespace WinUIEx
{
    [ContentProperty(Name = nameof(WindowContent))]
    public class WindowEx : Window
    {
        private bool _isTitleBarVisible = true;

        /// <summary>The window's content; XAML puts the root element here.</summary>
        public object WindowContent
        {
            get => Content;
            set => Content = (UIElement)value;
        }

        /// <summary>Shows or hides the system title bar of the overlapped window (the border stays).</summary>
        public bool IsTitleBarVisible
        {
            get => _isTitleBarVisible;
            set
            {
                _isTitleBarVisible = value;
                if (AppWindow?.Presenter is OverlappedPresenter presenter)
                    presenter.SetBorderAndTitleBar(true, value);
            }
        }

        /// <summary>Width of the window in device-independent pixels.</summary>
        public double Width
        {
            get => AppWindow.Size.Width / WindowExtensions.GetScale(this);
            set => Resize(value, Height);
        }

        /// <summary>Height of the window in device-independent pixels.</summary>
        public double Height
        {
            get => AppWindow.Size.Height / WindowExtensions.GetScale(this);
            set => Resize(Width, value);
        }

        private void Resize(double width, double height)
        {
            double scale = WindowExtensions.GetScale(this);
            AppWindow.Resize(new SizeInt32(
                (int)Math.Round(Math.Max(0, width) * scale),
                (int)Math.Round(Math.Max(0, height) * scale)));
        }
    }
}
