// Stands in for the phone: what Forms.Init and MainActivity do on Android, the renderers' page
// lifecycle, the Android dialogs and the user's hands; the program and the tests drive the app through it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Tender.DependencyServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TextPlatform
{
    /// <summary>
    /// The phone stand-in: starts the app on one main loop, waits until it is idle, shows its screen
    /// as text and carries out the user's commands.
    /// </summary>
    public static class Phone
    {
        private static readonly object Gate = new object();
        private static readonly List<string> Events = new List<string>();
        private static readonly List<object> Dialogs = new List<object>();
        private static readonly object Subscriber = new object();
        private static List<Page> shownPages = new List<Page>();
        private static List<Target> targets = new List<Target>();
        private static Action pull;
        private static MeterListener httpListener;
        private static long httpActive;
        private static string busyReasons = string.Empty;

        /// <summary>
        /// The phone's main loop, on which all of the app's UI work runs.
        /// </summary>
        public static MainLoop Loop { get; private set; }

        /// <summary>
        /// How long a command waits for the app to become idle before the screen is shown anyway.
        /// </summary>
        public static TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(20);

        /// <summary>
        /// What Forms.Init does on Android: platform services, device info and the dependencies that
        /// Xamarin.Forms and the app ask for. Safe to call more than once.
        /// </summary>
        public static void Init()
        {
            lock (Gate)
            {
                if (Loop != null)
                {
                    return;
                }

                Loop = new MainLoop();
                // On Android an exception escaping the UI thread ends the app's process; here it
                // is only written to the error stream and recorded for the next screen, and the
                // loop keeps running the app in whatever state the throw left it.
                Loop.Crashed += e =>
                {
                    Console.Error.WriteLine("app error: " + e);
                    Record("app error: " + e.GetType().Name + ": " + e.Message);
                };
                Device.PlatformServices = new TextPlatformServices(Loop);
                Device.Info = new TextDeviceInfo();
                // The real Forms.Init takes the idiom from the device's screen size and the flow
                // direction from the device's language; this stub fixes them to phone and left to
                // right, whatever the host machine is.
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlowDirection(FlowDirection.LeftToRight);
                DependencyService.Register<ISystemResourcesProvider, TextSystemResourcesProvider>();
                DependencyService.Register<IConvertToPDF, PrintService>();
                LoadReferencedAssemblies(typeof(Phone).Assembly, new HashSet<string>());

                if (UserDialogs.Instance is UserDialogsImpl dialogs)
                {
                    dialogs.ToastShown += text => Record("toast: " + text);
                }

                Xamarin.Essentials.DeviceRequests.Requested += text => Record("device: " + text);

                Loop.Invoke(() =>
                {
                    // The Android platform answers these messages by showing an AlertDialog or an
                    // action sheet; here the arguments only wait in Dialogs, so the task that
                    // DisplayAlert or DisplayActionSheet returns to the app stays pending until
                    // ok, cancel or choose reaches SetResult in Answer.
                    MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, "Xamarin.SendAlert", (page, args) => Dialogs.Add(args));
                    MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, "Xamarin.ShowActionSheet", (page, args) => Dialogs.Add(args));
                    return true;
                });

                httpListener = new MeterListener();
                httpListener.InstrumentPublished = (instrument, listener) =>
                {
                    if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                    {
                        listener.EnableMeasurementEvents(instrument);
                    }
                };
                httpListener.SetMeasurementEventCallback<long>((instrument, value, tags, state) => Interlocked.Add(ref httpActive, value));
                httpListener.Start();
            }
        }

        /// <summary>
        /// What MainActivity does: stores the app's version, creates the app and starts it, after
        /// pointing the app at TENDER_API_URL when that is set (a setting of the phone stand-in
        /// only); then waits until idle and returns the screen.
        /// </summary>
        public static string Start()
        {
            Init();
            var apiUrl = Environment.GetEnvironmentVariable("TENDER_API_URL");
            Loop.Invoke(() =>
            {
                lock (Events)
                {
                    Events.Clear();
                }

                Dialogs.Clear();
                Loop.ForgetOperations();
                shownPages = new List<Page>();
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    PopupNavigation.Instance.PopAllAsync(false);
                }

                if (!string.IsNullOrEmpty(apiUrl))
                {
                    Tender.Configuration.ApiConfig.BaseUrl = apiUrl;
                }

                Tender.Common.LocalStorage.AddValue("DeviceVersion", Xamarin.Essentials.AppInfo.VersionString);
                var app = new Tender.App();
                app.SendStart();
                return true;
            });
            var idle = WaitIdle();
            return Screen(idle ? null : BusyNote());
        }

        /// <summary>
        /// Waits until no work is queued on the main loop, no asynchronous operation or request is in
        /// flight and no loading indicator shows; false when IdleTimeout passed first.
        /// </summary>
        public static bool WaitIdle()
        {
            if (Loop.IsMainThread)
            {
                throw new InvalidOperationException("WaitIdle cannot run on the main loop itself.");
            }

            var deadline = DateTime.UtcNow + IdleTimeout;
            var quiet = 0;
            while (DateTime.UtcNow < deadline)
            {
                Thread.Sleep(15);
                // An open dialog waits for the user: the handlers awaiting it do not make the app busy.
                var waiting = Dialogs.Count > 0;
                var reasons = new List<string>();
                if (Loop.HasWork)
                {
                    reasons.Add("work queued on the main loop");
                }

                if (Loop.HasOperations && !waiting)
                {
                    reasons.Add("an async handler still running");
                }

                if (Interlocked.Read(ref httpActive) > 0)
                {
                    reasons.Add("a request in flight");
                }

                if (WebViewLoader.Loading > 0)
                {
                    reasons.Add("a web page loading");
                }

                if (IsLoading())
                {
                    reasons.Add("the loading indicator shown");
                }

                var changed = Loop.Invoke(Housekeeping);
                if (changed)
                {
                    reasons.Add("pages or lists changing");
                }

                busyReasons = string.Join(", ", reasons);
                quiet = reasons.Count > 0 ? 0 : quiet + 1;
                if (quiet >= 3)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The screen as text: what is open above the page, then the page on top with every visible
        /// element; the elements a user can act on are numbered.
        /// </summary>
        public static string Screen()
        {
            return Screen(null);
        }

        /// <summary>
        /// Runs one command (tap N, type N text, pick N item, check N, pull, back, ok, cancel,
        /// choose text, show), waits until idle and returns the screen.
        /// </summary>
        public static string Run(string command)
        {
            Init();
            command = (command ?? string.Empty).Trim();
            lock (Events)
            {
                Events.Clear();
            }

            string error = null;
            if (command.Length > 0 && command != "show")
            {
                error = Loop.Invoke(() =>
                {
                    try
                    {
                        return Execute(command);
                    }
                    catch (Exception e)
                    {
                        // A tap whose handler throws on the UI thread would crash the app on a
                        // phone; here the exception becomes a note at the top of the returned
                        // screen, and later commands still run.
                        Console.Error.WriteLine("app error: " + e);
                        return "app error: " + e.GetType().Name + ": " + e.Message;
                    }
                });
            }

            var idle = WaitIdle();
            var notes = new List<string>();
            if (error != null)
            {
                notes.Add("! " + command + ": " + error);
            }

            if (!idle)
            {
                notes.Add(BusyNote());
            }

            return Screen(notes.Count == 0 ? null : string.Join(Environment.NewLine, notes));
        }

        /// <summary>
        /// The number of the first element on the screen whose text is the given text (else the first
        /// that contains it, ignoring case); throws when there is none.
        /// </summary>
        public static int NumberOf(string text)
        {
            var screen = Screen();
            var found = targets.FindIndex(t => string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase));
            if (found < 0)
            {
                found = targets.FindIndex(t => t.Text != null && t.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            if (found < 0)
            {
                throw new InvalidOperationException("Nothing to act on shows \"" + text + "\". The screen:" + Environment.NewLine + screen);
            }

            return found + 1;
        }

        /// <summary>
        /// Runs an action on the main loop and waits for it (for tests that look at the app's objects).
        /// </summary>
        public static void Invoke(Action action)
        {
            Init();
            Loop.Invoke(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>
        /// Notes something the device was asked to do or that happened, for the next screen.
        /// </summary>
        internal static void Record(string text)
        {
            lock (Events)
            {
                Events.Add(text);
            }
        }

        private static string Screen(string note)
        {
            Init();
            return Loop.Invoke(() =>
            {
                var writer = new ScreenWriter();
                if (note != null)
                {
                    writer.Line(note);
                }

                WriteOverlays(writer);
                var top = TopPage();
                if (top == null)
                {
                    writer.Line("(no page)");
                }
                else
                {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        var under = shownPages.LastOrDefault(p => !(p is Rg.Plugins.Popup.Pages.PopupPage));
                        writer.Line("(popup" + (under == null ? string.Empty : " over " + under.GetType().Name) + ")");
                    }

                    writer.Page(top);
                }

                targets = writer.Targets;
                pull = writer.Pull;
                return writer.ToString();
            });
        }

        private static void WriteOverlays(ScreenWriter writer)
        {
            lock (Events)
            {
                foreach (var text in Events)
                {
                    writer.Line("*** " + text);
                }
            }

            if (UserDialogs.Instance is UserDialogsImpl dialogs && dialogs.IsLoading)
            {
                writer.Line("*** loading: " + (string.IsNullOrEmpty(dialogs.LoadingTitle) ? "..." : dialogs.LoadingTitle));
            }

            if (Dialogs.Count > 0)
            {
                var top = Dialogs[Dialogs.Count - 1];
                if (top is AlertArguments alert)
                {
                    writer.Line("*** dialog: " + Join(alert.Title, alert.Message));
                    writer.Line("*** buttons: " + Join(alert.Accept, alert.Cancel, " | ") + "  (ok, cancel or choose TEXT)");
                }
                else if (top is ActionSheetArguments sheet)
                {
                    var buttons = new List<string>();
                    buttons.AddRange(sheet.Buttons ?? Enumerable.Empty<string>());
                    buttons.Add(sheet.Destruction);
                    buttons.Add(sheet.Cancel);
                    writer.Line("*** choices: " + (sheet.Title ?? string.Empty));
                    writer.Line("*** buttons: " + Join(buttons.ToArray(), " | ") + "  (choose TEXT or cancel)");
                }
            }
        }

        private static string BusyNote()
        {
            return "! the app was still busy after " + IdleTimeout.TotalSeconds + " s (" + busyReasons + ")";
        }

        private static bool IsLoading()
        {
            return UserDialogs.Instance is UserDialogsImpl dialogs && dialogs.IsLoading;
        }

        private static string Join(string first, string second, string separator = ": ")
        {
            return Join(new[] { first, second }, separator);
        }

        private static string Join(string[] parts, string separator)
        {
            return string.Join(separator, parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        private static Page TopPage()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                return popups[popups.Count - 1];
            }

            return RootPage();
        }

        private static Page RootPage()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return null;
            }

            var modals = main.Navigation.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : main;
        }

        /// <summary>
        /// What the Android renderers do as pages come and go: pages shown get IsPlatformEnabled and
        /// Appearing, pages gone get Disappearing; lists report the rows they show, web views load.
        /// </summary>
        private static bool Housekeeping()
        {
            var changed = false;
            var pages = new List<Page>();
            AddShown(RootPage(), pages);
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                AddShown(popup, pages);
            }

            foreach (var gone in shownPages.Where(p => !pages.Contains(p)).Reverse().ToList())
            {
                gone.SendDisappearing();
                changed = true;
            }

            var before = shownPages;
            shownPages = pages;
            foreach (var page in pages)
            {
                if (!page.IsPlatformEnabled)
                {
                    page.IsPlatformEnabled = true;
                    changed = true;
                }

                if (!before.Contains(page))
                {
                    page.SendAppearing();
                    changed = true;
                }
            }

            var top = TopPage();
            if (top != null)
            {
                var writer = new ScreenWriter();
                writer.Page(top);
                changed |= writer.Appear();
            }

            return changed;
        }

        private static void AddShown(Page page, List<Page> pages)
        {
            if (page == null)
            {
                return;
            }

            pages.Add(page);
            switch (page)
            {
                case NavigationPage navigation:
                    AddShown(navigation.CurrentPage, pages);
                    break;
                case FlyoutPage flyout:
                    AddShown(flyout.Flyout, pages);
                    AddShown(flyout.Detail, pages);
                    break;
                case TabbedPage tabbed:
                    AddShown(tabbed.CurrentPage, pages);
                    break;
                case CarouselPage carousel:
                    AddShown(carousel.CurrentPage, pages);
                    break;
            }
        }

        /// <summary>
        /// True while the element is on a page that the app still shows (under the application or on
        /// the popup stack).
        /// </summary>
        internal static bool IsAttached(Element element)
        {
            while (element != null)
            {
                if (element is Application)
                {
                    return true;
                }

                element = element.Parent;
            }

            return false;
        }

        private static string Execute(string command)
        {
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? string.Empty : command.Substring(space + 1).Trim();
            switch (verb)
            {
                case "back":
                    return Back();
                case "pull":
                    return Pull();
                case "ok":
                    return Answer(null, true);
                case "cancel":
                    return Answer(null, false);
                case "choose":
                    return Answer(rest, false);
                case "tap":
                case "type":
                case "pick":
                case "check":
                    return Act(verb, rest);
                default:
                    return "unknown command; use tap N, type N text, pick N item, check N, pull, back, ok, cancel, choose text, show, quit";
            }
        }

        private static string Act(string verb, string rest)
        {
            if (Dialogs.Count > 0)
            {
                return "a dialog is open: answer it with ok, cancel or choose TEXT";
            }

            var space = rest.IndexOf(' ');
            var numberText = space < 0 ? rest : rest.Substring(0, space);
            var argument = space < 0 ? string.Empty : rest.Substring(space + 1);
            if (!int.TryParse(numberText, out var number))
            {
                return "give the element's number, e.g. " + verb + " 3";
            }

            // The numbers are those of the screen the user sees now.
            Screen(null);
            if (number < 1 || number > targets.Count)
            {
                return "no element has the number " + number;
            }

            var target = targets[number - 1];
            // On Android a tap on a disabled view has no effect and shows nothing; this stub
            // returns a note saying why nothing ran.
            if (!target.Enabled)
            {
                return number + " is disabled";
            }

            switch (verb)
            {
                case "tap":
                    if (target.Tap == null)
                    {
                        return number + " cannot be tapped" + (target.Pick != null ? "; use pick" : target.Type != null ? "; use type" : target.Check != null ? "; use check" : string.Empty);
                    }

                    target.Tap();
                    return null;
                case "type":
                    if (target.Type == null)
                    {
                        return number + " takes no text";
                    }

                    target.Type(argument);
                    return null;
                case "pick":
                    return target.Pick == null ? number + " has nothing to pick" : target.Pick(argument);
                default:
                    if (target.Check == null)
                    {
                        return number + " cannot be checked";
                    }

                    target.Check();
                    return null;
            }
        }

        /// <summary>
        /// What the list and refresh view renderers do when the user pulls the list down.
        /// </summary>
        private static string Pull()
        {
            if (Dialogs.Count > 0)
            {
                return "a dialog is open: answer it with ok, cancel or choose TEXT";
            }

            Screen(null);
            if (pull == null)
            {
                return "nothing on the screen can be pulled down to refresh";
            }

            pull();
            return null;
        }

        private static string Back()
        {
            if (Dialogs.Count > 0)
            {
                return Answer(null, false);
            }

            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                // The popup answers back with false (close) unless the app's popup overrides it.
                if (!popups[popups.Count - 1].SendBackButtonPressed())
                {
                    PopupNavigation.Instance.PopAsync();
                }

                return null;
            }

            var root = RootPage();
            if (root != null && !root.SendBackButtonPressed())
            {
                Record("back: nothing to go back to (on a phone the app would close)");
            }

            return null;
        }

        private static string Answer(string choice, bool ok)
        {
            if (Dialogs.Count == 0)
            {
                return "no dialog is open";
            }

            var top = Dialogs[Dialogs.Count - 1];
            if (top is AlertArguments alert)
            {
                bool result;
                if (choice == null)
                {
                    result = ok && alert.Accept != null;
                }
                else if (string.Equals(choice, alert.Accept, StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                }
                else if (string.Equals(choice, alert.Cancel, StringComparison.OrdinalIgnoreCase))
                {
                    result = false;
                }
                else
                {
                    return "the dialog has no button \"" + choice + "\"";
                }

                Dialogs.RemoveAt(Dialogs.Count - 1);
                alert.SetResult(result);
                return null;
            }

            var sheet = (ActionSheetArguments)top;
            string chosen;
            if (choice == null)
            {
                if (ok)
                {
                    return "choose one of the buttons with choose TEXT";
                }

                chosen = sheet.Cancel;
            }
            else
            {
                var buttons = (sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Destruction, sheet.Cancel });
                chosen = buttons.FirstOrDefault(b => string.Equals(b, choice, StringComparison.OrdinalIgnoreCase));
                if (chosen == null)
                {
                    return "the dialog has no button \"" + choice + "\"";
                }
            }

            Dialogs.RemoveAt(Dialogs.Count - 1);
            sheet.SetResult(chosen);
            return null;
        }

        private static void LoadReferencedAssemblies(Assembly assembly, HashSet<string> seen)
        {
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                if (name.Name.StartsWith("System", StringComparison.Ordinal) || name.Name.StartsWith("Microsoft", StringComparison.Ordinal) || !seen.Add(name.Name))
                {
                    continue;
                }

                try
                {
                    LoadReferencedAssemblies(Assembly.Load(name), seen);
                }
                catch (Exception e) when (e is System.IO.FileNotFoundException || e is BadImageFormatException || e is System.IO.FileLoadException)
                {
                    Debug.WriteLine("not loaded: " + name + ": " + e.Message);
                }
            }
        }
    }
}
