// Stand-in for DevExpress WPF Core (DevExpress.Xpf.Core): DXWindow, SplashScreenWindow, SimpleButton, the
// splash screen manager, DXMessageBox, ThemeManager and the layout serializer, on plain WPF.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace DevExpress.Xpf.Core
{
    /// <summary>A plain WPF window.</summary>
    public class DXWindow : Window { }

    /// <summary>Window shown by the <see cref="SplashScreenManager"/>; borderless and not in the task bar.</summary>
    public class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            Topmost = true;
        }
    }

    /// <summary>A plain WPF button.</summary>
    public class SimpleButton : Button { }

    public enum InputBlockMode
    {
        None,
        Owner,
        Window,
        WindowContent
    }

    /// <summary>Shows a splash window on a thread of its own (so it stays responsive while the application
    /// starts); the view model is the window's DataContext.</summary>
    public class SplashScreenManager
    {
        private static readonly List<SplashScreenManager> active = new List<SplashScreenManager>();
        private readonly Func<object> createSplashScreen;
        private Dispatcher dispatcher;
        private Window window;
        private bool closeRequested;

        private SplashScreenManager(Func<object> createSplashScreen, object viewModel)
        {
            this.createSplashScreen = createSplashScreen;
            ViewModel = viewModel;
        }

        public object ViewModel { get; }

        public static SplashScreenManager Create(Func<object> splashScreenWindowCreator, DevExpress.Mvvm.DXSplashScreenViewModel viewModel = null)
        {
            if (splashScreenWindowCreator == null)
                throw new ArgumentNullException(nameof(splashScreenWindowCreator));
            return new SplashScreenManager(splashScreenWindowCreator, viewModel ?? new DevExpress.Mvvm.DXSplashScreenViewModel());
        }

        /// <summary>Shows the splash after startupDelay milliseconds unless it was closed before.</summary>
        public void Show(Window owner = null, WindowStartupLocation startupLocation = WindowStartupLocation.CenterScreen,
            bool trackOwnerPosition = true, InputBlockMode inputBlock = InputBlockMode.None, int startupDelay = 0)
        {
            // trackOwnerPosition and inputBlock are ignored, and the splash window gets no Owner:
            // owner only decides whether startupLocation is used. So the splash neither follows
            // the owner nor blocks its input, as the DevExpress splash screen manager does.
            lock (active)
                active.Add(this);
            var started = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                started.Set();
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Math.Max(1, startupDelay)) };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    if (closeRequested)
                        return;
                    window = createSplashScreen() as Window;
                    if (window == null)
                        return;
                    window.DataContext = ViewModel;
                    window.WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : startupLocation;
                    window.Show();
                };
                timer.Start();
                Dispatcher.Run();
            })
            { IsBackground = true, Name = "SplashScreen" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            started.Wait();
        }

        public void Close()
        {
            closeRequested = true;
            lock (active)
                active.Remove(this);
            var d = dispatcher;
            if (d == null || d.HasShutdownStarted)
                return;
            d.BeginInvoke(new Action(() =>
            {
                window?.Close();
                d.InvokeShutdown();
            }));
        }

        public static void CloseAll() => CloseAll(true);

        /// <summary>
        /// preventFocusing is ignored here; every manager is simply closed.
        /// </summary>
        public static void CloseAll(bool preventFocusing)
        {
            List<SplashScreenManager> managers;
            lock (active)
                managers = active.ToList();
            foreach (var manager in managers)
                manager.Close();
        }
    }

    /// <summary>MessageBox with an owner window (none when null).</summary>
    public static class DXMessageBox
    {
        /// <summary>
        /// These forward to the plain WPF MessageBox, which the system draws, so the box does not
        /// take the DevExpress theme as the library's DXMessageBox does.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText) => MessageBox.Show(messageBoxText);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            MessageBox.Show(messageBoxText, caption, button, icon);

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return owner == null
                ? MessageBox.Show(messageBoxText, caption, button, icon)
                : MessageBox.Show(owner, messageBoxText, caption, button, icon);
        }
    }

    /// <summary>Attached ThemeName: names containing "Dark" give the element a dark background and light
    /// text, the others the system colours.</summary>
    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeNameProperty =
            DependencyProperty.RegisterAttached("ThemeName", typeof(string), typeof(ThemeManager), new PropertyMetadata(null, OnThemeNameChanged));

        /// <summary>
        /// Only stored; nothing here reads it, so setting it restyles no window, unlike DevExpress,
        /// where it applies the theme to every window of the application.
        /// </summary>
        public static string ApplicationThemeName { get; set; }

        public static string GetThemeName(DependencyObject obj) => (string)obj.GetValue(ThemeNameProperty);

        public static void SetThemeName(DependencyObject obj, string value) => obj.SetValue(ThemeNameProperty, value);

        /// <summary>
        /// Loads no theme resources, unlike DevExpress. Only a Control's own Background and
        /// Foreground change, so non-Control elements and children with brushes of their own keep
        /// their look.
        /// </summary>
        private static void OnThemeNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Control control))
                return;
            var dark = (e.NewValue as string)?.IndexOf("Dark", StringComparison.OrdinalIgnoreCase) >= 0;
            if (dark)
            {
                control.Background = new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x26));
                control.Foreground = Brushes.WhiteSmoke;
            }
            else
            {
                control.ClearValue(Control.BackgroundProperty);
                control.ClearValue(Control.ForegroundProperty);
            }
        }
    }
}

namespace DevExpress.Xpf.Core.Serialization
{
    using DevExpress.Xpf.Docking;

    /// <summary>Saves and restores a window's layout as XML: its bounds and state, and for every named
    /// layout item of its docking managers whether it is open, its size and its place in its group.</summary>
    public static class DXSerializer
    {
        public static void Serialize(DependencyObject dObj, string path, string appName)
        {
            using (var stream = File.Create(path))
                Serialize(dObj, stream, appName);
        }

        public static void Serialize(DependencyObject dObj, Stream stream, string appName)
        {
            var root = new XElement("XtraSerializer", new XAttribute("version", "1.0"), new XAttribute("application", appName ?? string.Empty));
            if (dObj is Window w)
            {
                root.Add(new XElement("Window",
                    new XAttribute("Left", FormatDouble(w.Left)), new XAttribute("Top", FormatDouble(w.Top)),
                    new XAttribute("Width", FormatDouble(w.ActualWidth > 0 ? w.ActualWidth : w.Width)), new XAttribute("Height", FormatDouble(w.ActualHeight > 0 ? w.ActualHeight : w.Height)),
                    new XAttribute("State", w.WindowState)));
            }
            foreach (var manager in Descendants(dObj).OfType<DockLayoutManager>())
            {
                var m = new XElement("DockLayoutManager", new XAttribute("Name", manager.Name ?? string.Empty));
                foreach (var item in manager.GetItems().Where(i => !string.IsNullOrEmpty(i.Name)))
                {
                    m.Add(new XElement("Item",
                        new XAttribute("Name", item.Name),
                        new XAttribute("Closed", item.IsClosed),
                        new XAttribute("Width", FormatGridLength(item.ItemWidth)),
                        new XAttribute("Height", FormatGridLength(item.ItemHeight)),
                        new XAttribute("Group", (item.Parent as LayoutGroup)?.Name ?? string.Empty),
                        new XAttribute("Index", (item.Parent as LayoutGroup)?.Items.IndexOf(item) ?? -1)));
                }
                root.Add(m);
            }
            new XDocument(root).Save(stream);
        }

        public static void Deserialize(DependencyObject dObj, string path, string appName)
        {
            using (var stream = File.OpenRead(path))
                Deserialize(dObj, stream, appName);
        }

        public static void Deserialize(DependencyObject dObj, Stream stream, string appName)
        {
            var root = XDocument.Load(stream).Root;
            if (root == null || root.Name != "XtraSerializer")
                throw new InvalidDataException("The stream does not hold a saved layout.");
            var win = root.Element("Window");
            if (win != null && dObj is Window w)
            {
                w.Left = ParseDouble(win, "Left");
                w.Top = ParseDouble(win, "Top");
                w.Width = ParseDouble(win, "Width");
                w.Height = ParseDouble(win, "Height");
                if (Enum.TryParse((string)win.Attribute("State"), out WindowState state))
                    w.WindowState = state;
            }
            var managers = Descendants(dObj).OfType<DockLayoutManager>().ToList();
            foreach (var m in root.Elements("DockLayoutManager"))
            {
                var manager = managers.FirstOrDefault(x => (x.Name ?? string.Empty) == (string)m.Attribute("Name")) ?? managers.FirstOrDefault();
                if (manager == null)
                    continue;
                var items = manager.GetItems().Where(i => !string.IsNullOrEmpty(i.Name)).ToDictionary(i => i.Name);
                foreach (var e in m.Elements("Item"))
                {
                    if (!items.TryGetValue((string)e.Attribute("Name"), out var item))
                        continue;
                    // Only the size and the closed state are restored, whereas the DevExpress
                    // serializer restores the docking layout as saved. The saved Group and Index
                    // are never read, and an item saved as open is not reopened.
                    item.ItemWidth = ParseGridLength(e, "Width", item.ItemWidth);
                    item.ItemHeight = ParseGridLength(e, "Height", item.ItemHeight);
                    if ((bool)e.Attribute("Closed"))
                        manager.DockController.Close(item);
                }
            }
        }

        private static string FormatDouble(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        private static string FormatGridLength(GridLength value) => new GridLengthConverter().ConvertToInvariantString(value);

        private static GridLength ParseGridLength(XElement e, string name, GridLength fallback)
        {
            var s = (string)e.Attribute(name);
            return s == null ? fallback : (GridLength)new GridLengthConverter().ConvertFromInvariantString(s);
        }

        private static double ParseDouble(XElement e, string name)
        {
            var s = (string)e.Attribute(name);
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN;
        }

        private static IEnumerable<DependencyObject> Descendants(DependencyObject root)
        {
            var stack = new Stack<DependencyObject>();
            stack.Push(root);
            var seen = new HashSet<DependencyObject>();
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                if (!seen.Add(current))
                    continue;
                yield return current;
                foreach (var child in LogicalTreeHelper.GetChildren(current).OfType<DependencyObject>())
                    stack.Push(child);
            }
        }
    }
}

namespace DevExpress.Mvvm
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>View model of the splash screen.</summary>
    public class DXSplashScreenViewModel : INotifyPropertyChanged
    {
        private string title, subtitle, status, copyright;
        private bool isIndeterminate = true;
        private double progress, maxProgress = 100;
        private object logo, tag;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get => title; set => Set(ref title, value); }

        public string Subtitle { get => subtitle; set => Set(ref subtitle, value); }

        public string Status { get => status; set => Set(ref status, value); }

        public string Copyright { get => copyright; set => Set(ref copyright, value); }

        public bool IsIndeterminate { get => isIndeterminate; set => Set(ref isIndeterminate, value); }

        public double Progress { get => progress; set => Set(ref progress, value); }

        public double MaxProgress { get => maxProgress; set => Set(ref maxProgress, value); }

        public object Logo { get => logo; set => Set(ref logo, value); }

        public object Tag { get => tag; set => Set(ref tag, value); }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
