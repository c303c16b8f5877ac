// Stand-in for the phone's renderer: prints the current page as text and acts on typed commands
// (tab, tap, toggle, refresh, pinch, go, back) once the app's work has settled.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xamarin.Forms.Shapes;

namespace Xamarin.Forms
{
    /// <summary>
    /// Xamarin.Forms' Init sets up the platform's renderers; this one only installs a queue as the
    /// calling thread's synchronization context.
    /// </summary>
    public static class Forms
    {
        // Makes the current thread the app's main thread.
        public static void Init() => SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
    }

    // The main thread's queue; async void methods (page events, commands) count as work until they end.
    internal class MainThreadContext : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int operations;

        /// <summary>
        /// Posted work runs only while Settle drains the queue during a command, not whenever it
        /// arrives as on a device's main thread.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            queue.Add(() => { });
        }

        /// <summary>
        /// A command waits until every async void method started has ended, each wait up to 60
        /// seconds, so the printed page shows their results; a device draws while such work still
        /// runs.
        /// </summary>
        public void Settle()
        {
            while (true)
            {
                while (queue.TryTake(out var action))
                    Run(action);
                if (Volatile.Read(ref operations) <= 0)
                    return;
                if (!queue.TryTake(out var next, TimeSpan.FromSeconds(60)))
                {
                    Console.WriteLine("[platform] gave up waiting for the app's work");
                    return;
                }
                Run(next);
            }
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.WriteLine("[exception] " + ex);
            }
        }
    }

    public class ConsolePlatform
    {
        class Line
        {
            public string Text;
            public List<VisualElement> Elements = new List<VisualElement>();
            public ListView List;
            public object Item;
        }

        readonly Application application;

        Shell Shell => (Shell)application.MainPage;

        public ConsolePlatform(Application application)
        {
            this.application = application;
            Do(Shell.Start);
        }

        // Shows the app, then reads one command a line and prints the page after each, until the input ends.
        public static void Run(Application application, TextReader input)
        {
            var platform = new ConsolePlatform(application);
            Console.WriteLine(platform.Screen());
            string command;
            while ((command = input.ReadLine()) != null)
            {
                if (command.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + command);
                Console.WriteLine(platform.Send(command));
            }
        }

        /// <summary>
        /// An exception is printed and the next command still runs, where on a device an unhandled
        /// exception on the UI thread ends the app.
        /// </summary>
        void Do(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.WriteLine("[exception] " + ex);
            }
            ((MainThreadContext)SynchronizationContext.Current).Settle();
        }

        // Acts on one command and returns the page as it then is.
        public string Send(string command)
        {
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command.Trim() : command.Substring(0, space);
            var argument = space < 0 ? "" : command.Substring(space + 1).Trim();
            var shell = Shell;
            switch (verb)
            {
                case "tab":
                    Do(() =>
                    {
                        if (!shell.SelectTab(argument))
                            Console.WriteLine("[platform] no tab " + argument);
                    });
                    break;
                case "go":
                    Do(() => shell.GoToAsync(argument));
                    break;
                case "back":
                    Do(() => shell.GoToAsync(".."));
                    break;
                case "tap":
                    Do(() => Tap(argument));
                    break;
                case "toggle":
                    Do(() => Toggle(argument));
                    break;
                case "refresh":
                    Do(Refresh);
                    break;
                case "pinch":
                    Do(() => Pinch(double.Parse(argument, CultureInfo.InvariantCulture)));
                    break;
                default:
                    Console.WriteLine("[platform] unknown command " + verb);
                    break;
            }
            return Screen();
        }

        public string Screen()
        {
            var shell = Shell;
            var lines = new List<string> { "=== " + shell.CurrentTitle + " ===" };
            lines.AddRange(Render(shell.CurrentPage).Select(l => l.Text));
            return string.Join(Environment.NewLine, lines);
        }

        void Tap(string text)
        {
            foreach (var line in Render(Shell.CurrentPage).Where(l => l.Text.Contains(text)))
            {
                foreach (var element in line.Elements.OrderByDescending(e => Own(e).Contains(text)))
                {
                    if (element is Button button && button.IsEnabled)
                    {
                        button.SendClicked();
                        return;
                    }
                    for (Element e = element; e is View view; e = e.Parent)
                    {
                        var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                        if (tap != null)
                        {
                            tap.SendTapped(view);
                            return;
                        }
                    }
                }
                if (line.List != null)
                {
                    line.List.SendItemTapped(line.Item);
                    return;
                }
            }
            Console.WriteLine("[platform] nothing to tap for " + text);
        }

        void Toggle(string text)
        {
            foreach (var line in Render(Shell.CurrentPage).Where(l => l.Text.Contains(text)))
            {
                foreach (var element in line.Elements.OrderByDescending(e => Own(e).Contains(text)))
                {
                    switch (element)
                    {
                        case CheckBox box:
                            box.IsChecked = !box.IsChecked;
                            return;
                        case Switch toggle:
                            toggle.IsToggled = !toggle.IsToggled;
                            return;
                        case RadioButton radio:
                            radio.IsChecked = true;
                            return;
                    }
                }
            }
            Console.WriteLine("[platform] nothing to toggle for " + text);
        }

        /// <summary>
        /// The first refresh command found runs without IsRefreshing being set,
        /// IsPullToRefreshEnabled being checked or CanExecute being called, all of which a pull on
        /// a device goes through in Xamarin.Forms.
        /// </summary>
        void Refresh()
        {
            var view = Descendants(Shell.CurrentPage).FirstOrDefault(e => e is ListView l && l.RefreshCommand != null || e is RefreshView r && r.Command != null);
            if (view is ListView list)
                list.RefreshCommand.Execute(null);
            else if (view is RefreshView refresh)
                refresh.Command.Execute(refresh.CommandParameter);
            else
                Console.WriteLine("[platform] nothing to refresh");
        }

        void Pinch(double scale)
        {
            var view = Descendants(Shell.CurrentPage).OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<PinchGestureRecognizer>().Any());
            if (view == null)
                Console.WriteLine("[platform] nothing to pinch");
            else
                view.GestureRecognizers.OfType<PinchGestureRecognizer>().First().SendPinch(view, scale);
        }

        static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(element.LogicalChildren.ToList().SelectMany(Descendants));

        // The text an element shows by itself.
        static string Own(VisualElement element)
        {
            switch (element)
            {
                case Label label:
                    return label.FormattedText?.ToString() ?? label.Text ?? "";
                case Button button:
                    return "[" + button.Text + "]";
                case Image image:
                    var zoom = image.Scale == 1 ? "" : " zoom " + image.Scale.ToString("0.##", CultureInfo.InvariantCulture);
                    return "[image " + image.Source + zoom + "]";
                case WebView web:
                    return "[web " + web.Source + "]";
                case CheckBox box:
                    return box.IsChecked ? "[x]" : "[ ]";
                case Switch toggle:
                    return toggle.IsToggled ? "[x]" : "[ ]";
                case RadioButton radio:
                    return (radio.IsChecked ? "(o) " : "( ) ") + radio.Content;
                default:
                    return "";
            }
        }

        static List<Line> Render(Element element)
        {
            var lines = new List<Line>();
            if (element is VisualElement visual && !visual.IsVisible)
                return lines;
            switch (element)
            {
                case ContentPage page:
                    if (page.Content != null)
                        lines.AddRange(Render(page.Content));
                    break;
                case ListView list:
                    if (list.Header is Element header)
                        lines.AddRange(Render(header));
                    foreach (var cell in list.Cells.OfType<ViewCell>())
                    {
                        var row = Render(cell.View);
                        row.ForEach(l =>
                        {
                            l.List = list;
                            l.Item = cell.BindingContext;
                        });
                        if (lines.Count > 0)
                            lines.Add(new Line { Text = "" });
                        lines.AddRange(row);
                    }
                    break;
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
                    var parts = stack.Children.SelectMany(Render).ToList();
                    if (parts.Count > 0)
                    {
                        var line = new Line { Text = string.Join(" ", parts.Select(p => p.Text)) };
                        line.Elements.AddRange(parts.SelectMany(p => p.Elements));
                        lines.Add(line);
                    }
                    break;
                case Layout<View> layout:
                    foreach (var child in layout.Children.ToList())
                        lines.AddRange(Render(child));
                    break;
                case ContentView content:
                    if (content.Content != null)
                        lines.AddRange(Render(content.Content));
                    break;
                case VisualElement view:
                    var text = Own(view);
                    if (text.Length > 0)
                        lines.Add(new Line { Text = text, Elements = { view } });
                    break;
            }
            return lines;
        }
    }
}
