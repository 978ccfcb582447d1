// Stands in for the person holding the phone: typed commands do what taps, typing, the back key and
// dialog buttons do on the Android screens (through the same view-model commands and properties
// the layouts are bound to), and a received push.

using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Eltalia.MvvmCross.Tables;
using MvvmCross.Core.ViewModels;
using RENSARIX.Core.ViewModels;

namespace RENSARIX.Host
{
    /// <summary>
    /// Runs one command line at a time: the action runs on the UI context, then the host pumps
    /// until idle, then the current screen is printed. Errors in the command (unknown command,
    /// missing argument, index out of range) print a short message and change nothing.
    /// </summary>
    public class CommandInterpreter
    {
        public const string Help =
            "commands:\n" +
            "  show                      print the current screen again\n" +
            "  tab N                     select dashboard tab N\n" +
            "  tap S R                   select row R of section S (ItemSelectedCommand)\n" +
            "  run NAME [text]           execute the screen's command NAME (text as parameter;\n" +
            "                            a row command takes [TABLE] S R, e.g. SearchResults 0 1)\n" +
            "  row S R NAME [text]       execute command NAME of row S.R\n" +
            "  set NAME VALUE            set the screen's property NAME\n" +
            "  rowset S R NAME VALUE     set property NAME of row S.R (e.g. Checked true, Input ..., Date 2024-05-01)\n" +
            "  answer N [text]           press button N of the open alert (text for an input alert)\n" +
            "  back                      the back key\n" +
            "  push TITLE | BODY         receive a push notification\n" +
            "  push KEY=VALUE ...        receive a data message (quizId=.. or id=.., message_title=..)\n" +
            "  help, quit";

        private readonly HostSetup _host;
        private readonly TextWriter _output;

        public CommandInterpreter(HostSetup host, TextWriter output = null)
        {
            _host = host;
            _output = output ?? host.Output;
        }

        /// <summary>True once `quit` was given or the app left (back on the last screen).</summary>
        public bool Quit { get; private set; }

        /// <summary>Prints the current screen and any open alert.</summary>
        public void PrintScreen()
        {
            _host.Printer.PrintCurrent(_output);
            var alert = _host.Alerts.Current;
            if (alert != null)
            {
                AlertHost.Print(_output, alert);
            }
        }

        /// <summary>Runs one command line. Returns false once the program should end.</summary>
        public bool Execute(string line)
        {
            var text = (line ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return !Quit;
            }
            _host.FireDueReminders();
            var words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var command = words[0].ToLowerInvariant();
            try
            {
                switch (command)
                {
                    case "help":
                    case "?":
                        _output.WriteLine(Help);
                        return !Quit;
                    case "quit":
                    case "exit":
                        Quit = true;
                        return false;
                    case "show":
                        Act(() => { });
                        break;
                    case "tab":
                        Tab(words);
                        break;
                    case "tap":
                        Tap(words);
                        break;
                    case "run":
                        RunCommand(_host.Presenter.Active, words, 1, Rest(text, 2));
                        break;
                    case "row":
                        RunCommand(Row(words), words, 3, Rest(text, 4));
                        break;
                    case "set":
                        SetProperty(_host.Presenter.Active, words, 1, Rest(text, 2));
                        break;
                    case "rowset":
                        SetProperty(Row(words), words, 3, Rest(text, 4));
                        break;
                    case "answer":
                        Answer(words, Rest(text, 2));
                        break;
                    case "back":
                        Back();
                        break;
                    case "push":
                        Push(Rest(text, 1));
                        break;
                    default:
                        _output.WriteLine("unknown command '" + words[0] + "' (help lists them)");
                        return !Quit;
                }
            }
            catch (CommandException e)
            {
                _output.WriteLine(e.Message);
                return !Quit;
            }
            if (_host.Presenter.Finished)
            {
                Quit = true;
            }
            return !Quit;
        }

        private void Tab(string[] words)
        {
            var dashboard = _host.Presenter.Top as DashboardViewModel;
            if (dashboard == null)
            {
                throw new CommandException("the current screen has no tabs");
            }
            var index = Index(words, 1, "tab N");
            var count = dashboard.TabViewModelRequests.Count();
            if (index >= count)
            {
                throw new CommandException("no tab " + index + " (0.." + (count - 1) + ")");
            }
            Act(() =>
            {
                var wasHome = dashboard.SelectedTab == 0;
                _host.Presenter.SelectTab(dashboard, index);
                if (index == 0 && !wasHome)
                {
                    // DashboardView.SelectedTab publishes this when the home tab is selected.
                    MvvmCross.Platform.Mvx.Resolve<MvvmCross.Plugins.Messenger.IMvxMessenger>()
                        .Publish(new RENSARIX.Core.RedrawUserScoreMessage(new object()));
                }
            });
        }

        private void Tap(string[] words)
        {
            var viewModel = RequireActive();
            var item = Item(viewModel, words, 1);
            var row = item as ITableRow;
            if (row != null && !row.Selectable)
            {
                // A list raises no selection for a row that opts out.
                throw new CommandException("row " + words[1] + " " + words[2] + " is not selectable");
            }
            var property = viewModel.GetType().GetProperty("ItemSelectedCommand");
            var selected = property == null ? null : property.GetValue(viewModel) as ICommand;
            if (selected == null)
            {
                throw new CommandException(viewModel.GetType().Name + " has no ItemSelectedCommand");
            }
            Act(() => selected.Execute(item));
        }

        private object Row(string[] words)
        {
            return Item(RequireActive(), words, 1);
        }

        private void RunCommand(object target, string[] words, int nameAt, string parameterText)
        {
            if (target == null)
            {
                throw new CommandException("there is no screen");
            }
            if (words.Length <= nameAt)
            {
                throw new CommandException("missing command name; this screen has: " + string.Join(", ", ScreenReflection.CommandNames(target)));
            }
            var property = ScreenReflection.CommandProperty(target, words[nameAt]);
            if (property == null)
            {
                // On a dashboard, a command the tab lacks may be the dashboard's own.
                var top = _host.Presenter.Top;
                if (target == _host.Presenter.Active && top != null && top != target)
                {
                    property = ScreenReflection.CommandProperty(top, words[nameAt]);
                    if (property != null)
                    {
                        target = top;
                    }
                }
                if (property == null)
                {
                    throw new CommandException("no command " + words[nameAt] + "; there are: " + string.Join(", ", ScreenReflection.CommandNames(target)));
                }
            }
            var command = property.GetValue(target) as ICommand;
            if (command == null)
            {
                throw new CommandException(property.Name + " is null");
            }
            object parameter = null;
            var parameterType = ScreenReflection.CommandParameterType(property);
            if (parameterText != null && parameterType != null && typeof(ITableRow).IsAssignableFrom(parameterType))
            {
                // A row command of the screen (e.g. SearchItemSelectedCommand) takes "[TABLE] S R": row
                // S.R of the screen's table TABLE (e.g. SearchResults), by default of its TableSource.
                parameter = TableRow(target, parameterText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            }
            else if (parameterText != null)
            {
                parameter = Convert(parameterText, parameterType ?? typeof(string));
            }
            else if (parameterType != null && parameterType.IsInstanceOfType(target))
            {
                // Row commands typed with their own row (e.g. a row's EditAvatarCommand) get the row.
                parameter = target;
            }
            Act(() => command.Execute(parameter));
        }

        private void SetProperty(object target, string[] words, int nameAt, string valueText)
        {
            if (target == null)
            {
                throw new CommandException("there is no screen");
            }
            if (words.Length <= nameAt || valueText == null)
            {
                throw new CommandException("usage: set NAME VALUE / rowset S R NAME VALUE");
            }
            var property = ScreenReflection.SettableProperty(target, words[nameAt]);
            var top = _host.Presenter.Top;
            if (property == null && target == _host.Presenter.Active && top != null && top != target)
            {
                // On a dashboard, a property the tab lacks may be the dashboard's own.
                property = ScreenReflection.SettableProperty(top, words[nameAt]);
                if (property != null)
                {
                    target = top;
                }
            }
            if (property == null)
            {
                throw new CommandException("no settable property " + words[nameAt] + " on " + target.GetType().Name);
            }
            var value = Convert(valueText, property.PropertyType);
            Act(() => property.SetValue(target, value));
        }

        private void Answer(string[] words, string text)
        {
            if (_host.Alerts.Current == null)
            {
                throw new CommandException("no alert is open");
            }
            var number = Index(words, 1, "answer N [text]");
            var count = _host.Alerts.Current.Buttons.Count();
            if (number < 1 || number > count)
            {
                throw new CommandException("no button " + number + " (1.." + count + ")");
            }
            Act(() => _host.Alerts.Answer(number, text));
        }

        private void Back()
        {
            Act(() =>
            {
                // Back closes an open dialog first, without running any of its buttons.
                if (!_host.Alerts.CancelTop())
                {
                    _host.Presenter.Back();
                }
            });
        }

        private void Push(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new CommandException("usage: push TITLE | BODY, or push KEY=VALUE ...");
            }
            if (text.Contains("="))
            {
                // KEY=VALUE pairs; a value runs up to the next KEY=.
                var data = System.Text.RegularExpressions.Regex.Matches(text, @"(\w+)=(.*?)(?=\s+\w+=|$)")
                    .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value.Trim());
                Act(() => _host.ReceiveDataPush(data));
                return;
            }
            var bar = text.IndexOf('|');
            var title = (bar < 0 ? text : text.Substring(0, bar)).Trim();
            var body = bar < 0 ? string.Empty : text.Substring(bar + 1).Trim();
            Act(() => _host.ReceivePush(title, body));
        }

        /// <summary>Runs the action on the UI context, pumps until idle, then prints the current screen.</summary>
        private void Act(Action action)
        {
            _host.Run(action);
            if (_host.Presenter.Finished)
            {
                _output.WriteLine("(the app has left)");
                return;
            }
            PrintScreen();
        }

        private IMvxViewModel RequireActive()
        {
            var viewModel = _host.Presenter.Active;
            if (viewModel == null)
            {
                throw new CommandException("there is no screen");
            }
            return viewModel;
        }

        private static object Item(object viewModel, string[] words, int at)
        {
            var sections = ScreenReflection.Sections(viewModel);
            var section = Index(words, at, "S R");
            var row = Index(words, at + 1, "S R");
            if (section >= sections.Count)
            {
                throw new CommandException("no section " + section + (sections.Count == 0 ? " (this screen has no rows)" : " (0.." + (sections.Count - 1) + ")"));
            }
            if (row >= sections[section].Count)
            {
                throw new CommandException("no row " + row + " in section " + section + (sections[section].Count == 0 ? " (it is empty)" : " (0.." + (sections[section].Count - 1) + ")"));
            }
            return sections[section][row];
        }

        private static object TableRow(object target, string[] words)
        {
            var table = target as BaseTableViewModel;
            if (table == null || words.Length < 2)
            {
                throw new CommandException("usage: run NAME [TABLE] S R");
            }
            if (words.Length == 2)
            {
                return Item(table, new[] { "row" }.Concat(words).ToArray(), 1);
            }
            var other = ScreenReflection.OtherTables(table).FirstOrDefault(t => string.Equals(t.Key, words[0], StringComparison.OrdinalIgnoreCase));
            if (other.Value == null)
            {
                throw new CommandException("no table " + words[0] + " on " + table.GetType().Name);
            }
            var sections = (other.Value.Sections ?? Enumerable.Empty<ITableSection>()).ToList();
            var section = Index(words, 1, "TABLE S R");
            var row = Index(words, 2, "TABLE S R");
            if (section >= sections.Count || row >= (sections[section].Rows ?? Enumerable.Empty<ITableRow>()).Count())
            {
                throw new CommandException("no row " + section + "." + row + " in " + other.Key);
            }
            return sections[section].Rows.ElementAt(row);
        }

        private static int Index(string[] words, int at, string usage)
        {
            int value;
            if (words.Length <= at)
            {
                throw new CommandException("missing argument: " + words[0] + " " + usage);
            }
            if (!int.TryParse(words[at], out value) || value < 0)
            {
                throw new CommandException("not an index: " + words[at]);
            }
            return value;
        }

        private static object Convert(string text, Type type)
        {
            try
            {
                return ScreenReflection.Convert(text, type);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
            {
                throw new CommandException("cannot use '" + text + "' as " + (Nullable.GetUnderlyingType(type) ?? type).Name);
            }
        }

        /// <summary>The text after the first n words (as typed, spaces kept), or null if there is none.</summary>
        private static string Rest(string text, int n)
        {
            var index = 0;
            for (var i = 0; i < n; i++)
            {
                while (index < text.Length && char.IsWhiteSpace(text[index])) index++;
                while (index < text.Length && !char.IsWhiteSpace(text[index])) index++;
            }
            while (index < text.Length && char.IsWhiteSpace(text[index])) index++;
            return index >= text.Length ? null : text.Substring(index);
        }

        private class CommandException : Exception
        {
            public CommandException(string message) : base(message)
            {
            }
        }
    }
}
