// Stands in for the Android screens (the activities, fragments and recycler adapters of
// RENSARIX.Droid): instead of drawing a view model it prints it as text.

using System;
using System.IO;
using System.Linq;
using Eltalia.MvvmCross.Tables;
using MvvmCross.Core.ViewModels;
using RENSARIX.Core;
using RENSARIX.Common.Models;
using RENSARIX.Core.ViewModels;

namespace RENSARIX.Host
{
    /// <summary>Prints a screen: type, title, state, commands, sections and rows; a dashboard with its tabs.</summary>
    public class ScreenPrinter
    {
        private readonly HostPresenter _presenter;

        public ScreenPrinter(HostPresenter presenter)
        {
            _presenter = presenter;
        }

        /// <summary>DashboardView's badge on the Notifications tab: the unread count, shown when above 0.</summary>
        public int NotificationsBadge { get; set; }

        /// <summary>Prints the top screen (and the stack under it); "(no screen)" when the stack is empty.</summary>
        public void PrintCurrent(TextWriter output)
        {
            var stack = _presenter.Stack;
            if (stack.Count == 0)
            {
                output.WriteLine("(no screen)");
                return;
            }
            output.WriteLine("stack: " + string.Join(" > ", stack.Select(v => v.GetType().Name)));
            Print(output, stack[stack.Count - 1]);
        }

        public void Print(TextWriter output, IMvxViewModel viewModel)
        {
            var dashboard = viewModel as DashboardViewModel;
            PrintHeader(output, viewModel, "=== ");
            if (dashboard == null)
            {
                PrintBody(output, viewModel, "  ");
                return;
            }

            var tabs = dashboard.TabViewModelRequests.ToList();
            var parts = tabs.Select((request, index) =>
            {
                var name = TabName(request.ViewModelType);
                if (request.ViewModelType == typeof(NotificationsViewModel) && NotificationsBadge > 0)
                {
                    name += " (" + NotificationsBadge + ")";
                }
                return index == dashboard.SelectedTab ? "[" + index + " " + name + "]" : index + " " + name;
            });
            output.WriteLine("  tabs: " + string.Join("  ", parts));
            var tab = _presenter.TabViewModel(dashboard, dashboard.SelectedTab);
            if (tab != null)
            {
                PrintHeader(output, tab, "  --- tab " + dashboard.SelectedTab + ": ");
                PrintBody(output, tab, "    ");
            }
        }

        public static string TabName(Type viewModelType)
        {
            var name = viewModelType.Name;
            return name.EndsWith("ViewModel", StringComparison.Ordinal) ? name.Substring(0, name.Length - "ViewModel".Length) : name;
        }

        private static void PrintHeader(TextWriter output, IMvxViewModel viewModel, string prefix)
        {
            var line = prefix + viewModel.GetType().Name;
            var baseViewModel = viewModel as BaseViewModel;
            if (baseViewModel != null)
            {
                line += " \"" + baseViewModel.ViewTitle + "\"";
                if (baseViewModel.IsBusy)
                {
                    line += " (busy)";
                }
            }
            output.WriteLine(line);
        }

        private static void PrintBody(TextWriter output, IMvxViewModel viewModel, string indent)
        {
            var state = ScreenReflection.SimpleState(viewModel, typeof(BaseViewModel)).ToList();
            if (state.Count > 0)
            {
                output.WriteLine(indent + "state: " + string.Join(", ", state));
            }
            var commands = ScreenReflection.CommandNames(viewModel).Where(n => n != "ItemSelectedCommand").ToList();
            if (commands.Count > 0)
            {
                output.WriteLine(indent + "commands: " + string.Join(", ", commands));
            }

            var table = viewModel as BaseTableViewModel;
            if (table != null)
            {
                PrintSections(output, indent, string.Empty, ScreenReflection.TableSections(table));
                // Other tables of the screen (e.g. AddCaseLogView's search results list).
                foreach (var other in ScreenReflection.OtherTables(table))
                {
                    PrintSections(output, indent, other.Key + " ", other.Value.Sections == null ? new ITableSection[0] : other.Value.Sections.ToList());
                }
                return;
            }

            var list = ScreenReflection.ItemList(viewModel);
            if (list != null)
            {
                output.WriteLine(indent + "section 0 (list)");
                var r = 0;
                foreach (var item in list)
                {
                    output.WriteLine(indent + "  0." + r++ + " " + item.GetType().Name + DescribeItem(item));
                }
            }
        }

        private static void PrintSections(TextWriter output, string indent, string name, System.Collections.Generic.IReadOnlyList<ITableSection> sections)
        {
            for (var s = 0; s < sections.Count; s++)
            {
                var line = indent + name + "section " + s;
                var headerFooter = sections[s] as TableHeaderFooterSection;
                if (headerFooter != null)
                {
                    if (!string.IsNullOrEmpty(headerFooter.Header)) line += " header " + ScreenReflection.Short(headerFooter.Header, 60);
                    if (!string.IsNullOrEmpty(headerFooter.Footer)) line += " footer " + ScreenReflection.Short(headerFooter.Footer, 60);
                }
                output.WriteLine(line);
                var rows = (sections[s].Rows ?? Enumerable.Empty<ITableRow>()).ToList();
                for (var r = 0; r < rows.Count; r++)
                {
                    output.WriteLine(indent + "  " + s + "." + r + " " + rows[r].TypeIdentifier + DescribeItem(rows[r]));
                }
            }
        }

        private static string DescribeItem(object item)
        {
            var model = ScreenReflection.RowModel(item);
            var text = ScreenReflection.Text(model ?? item);
            var explanation = (item as TableRow)?.TypeIdentifier == TableRowType.QuizzExplanationRow ? (model as QuizAnswer)?.Explanation : null;
            text = explanation ?? text;
            var result = string.IsNullOrEmpty(text) ? string.Empty : " " + ScreenReflection.Short(text, 70);
            var state = ScreenReflection.SimpleState(item).Take(6).ToList();
            if (string.IsNullOrEmpty(text) && model != null && !ScreenReflection.IsSimple(model.GetType()))
            {
                // No title-like text: show the model's simple values instead.
                state.InsertRange(0, ScreenReflection.SimpleState(model).Take(4));
            }
            if (state.Count > 0)
            {
                result += "  {" + string.Join(", ", state) + "}";
            }
            var commands = ScreenReflection.CommandNames(item).ToList();
            if (commands.Count > 0)
            {
                result += "  cmds: " + string.Join(", ", commands);
            }
            return result;
        }
    }
}
