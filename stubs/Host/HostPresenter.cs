// Stands in for Android's view dispatcher and presenter (RENSARIX.Droid/RENSARIXPresenter.cs over MvvmCross's
// activity presenter) and for what the activities themselves do when shown, closed or sent back:
// each screen is a view model on a stack; DashboardView's pager (FragmentsAdapter) creates the tabs.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eltalia.MvvmCross.Plugins.Presentation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using RENSARIX.Core.Presenters;
using RENSARIX.Core.ViewModels;

namespace RENSARIX.Host
{
    /// <summary>
    /// The IMvxViewDispatcher. ShowViewModel queues the screen's creation on the UI thread (as
    /// StartActivity does); the view model is built with IMvxViewModelLoader and pushed. Closing
    /// hints pop. Android views' own behaviours are mirrored: QuestionsView and CaseLogActionsView
    /// close their context back to VictimQuiz / Dashboard, DashboardView is single-task, Welcome,
    /// EditAvatar and Quiz finish when they navigate forward, and some screens override back.
    /// </summary>
    public class HostPresenter : IMvxViewDispatcher
    {
        private readonly UiSynchronizationContext _ui;
        private readonly TextWriter _output;
        private readonly List<IMvxViewModel> _stack = new List<IMvxViewModel>();
        private readonly Dictionary<DashboardViewModel, IMvxViewModel[]> _tabs = new Dictionary<DashboardViewModel, IMvxViewModel[]>();
        private int _pendingShows;

        public HostPresenter(UiSynchronizationContext ui, TextWriter output)
        {
            _ui = ui;
            _output = output;
        }

        /// <summary>Called on the UI thread after a screen became the top one (BaseView.OnResume).</summary>
        public Action<IMvxViewModel> Resumed { get; set; }

        /// <summary>Called on the UI thread when a screen's view model was created and pushed (the activity's OnCreate).</summary>
        public Action<IMvxViewModel> ScreenCreated { get; set; }

        /// <summary>Called when a dashboard's tab view model is created (the fragment's creation).</summary>
        public Action<DashboardViewModel, int, IMvxViewModel> TabCreated { get; set; }

        /// <summary>Set when the app left (back on the last screen, or on the dashboard).</summary>
        public bool Finished { get; private set; }

        /// <summary>The screens, bottom first.</summary>
        public IReadOnlyList<IMvxViewModel> Stack
        {
            get { return _stack.ToList(); }
        }

        /// <summary>The top screen's view model, or null.</summary>
        public IMvxViewModel Top
        {
            get { return _stack.Count == 0 ? null : _stack[_stack.Count - 1]; }
        }

        /// <summary>The view model commands go to: the top screen's, or for a dashboard its selected tab's.</summary>
        public IMvxViewModel Active
        {
            get
            {
                var dashboard = Top as DashboardViewModel;
                return dashboard == null ? Top : (TabViewModel(dashboard, dashboard.SelectedTab) ?? dashboard);
            }
        }

        public bool ShowViewModel(MvxViewModelRequest request)
        {
            System.Threading.Interlocked.Increment(ref _pendingShows);
            // Like StartActivity: the new screen is created later, on the UI thread.
            _ui.Post(_ => { System.Threading.Interlocked.Decrement(ref _pendingShows); Show(request); }, null);
            return true;
        }

        public bool ChangePresentation(MvxPresentationHint hint)
        {
            _ui.RunOnUiThread(() => Change(hint));
            return true;
        }

        /// <summary>A dashboard's tab view model if it was created, else null.</summary>
        public IMvxViewModel TabViewModel(DashboardViewModel dashboard, int index)
        {
            IMvxViewModel[] tabs;
            if (!_tabs.TryGetValue(dashboard, out tabs) || index < 0 || index >= tabs.Length)
            {
                return null;
            }
            return tabs[index];
        }

        /// <summary>The dashboard's tab view models created so far.</summary>
        public IEnumerable<IMvxViewModel> TabViewModels(DashboardViewModel dashboard)
        {
            IMvxViewModel[] tabs;
            return _tabs.TryGetValue(dashboard, out tabs) ? tabs.Where(t => t != null).ToList() : new List<IMvxViewModel>();
        }

        /// <summary>Selects a dashboard tab, creating its view model on first open (as the pager's GetItem does).</summary>
        public IMvxViewModel SelectTab(DashboardViewModel dashboard, int index)
        {
            var requests = dashboard.TabViewModelRequests.ToArray();
            if (index < 0 || index >= requests.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "no tab " + index + " (0.." + (requests.Length - 1) + ")");
            }
            IMvxViewModel[] tabs;
            if (!_tabs.TryGetValue(dashboard, out tabs))
            {
                tabs = new IMvxViewModel[requests.Length];
                _tabs[dashboard] = tabs;
            }
            // DashboardView.UpdateTitle writes the position back to the view model.
            if (dashboard.SelectedTab != index)
            {
                dashboard.SelectedTab = index;
            }
            if (tabs[index] == null)
            {
                var request = requests[index];
                var loader = Mvx.Resolve<IMvxViewModelLoader>();
                tabs[index] = loader.LoadViewModel(request, new MvxBundle(request.ParameterValues));
                _output.WriteLine("[screen] tab " + index + " created: " + tabs[index].GetType().Name);
                TabCreated?.Invoke(dashboard, index, tabs[index]);
            }
            return tabs[index];
        }

        /// <summary>Android's back key on the top screen. Returns false when the app leaves.</summary>
        public bool Back()
        {
            var top = Top;
            if (top == null)
            {
                Finished = true;
                return false;
            }
            if (top is DashboardViewModel)
            {
                // DashboardView.OnBackPressed sends the app to the home screen.
                _output.WriteLine("[screen] back on the dashboard: the app goes to the background");
                Finished = true;
                return false;
            }
            if (top is WelcomeViewModel || (top is EditAvatarViewModel && ((EditAvatarViewModel)top).OnBoarding))
            {
                _output.WriteLine("[screen] back is ignored on " + top.GetType().Name);
                return true;
            }
            var quiz = top as QuizViewModel;
            if (quiz != null)
            {
                quiz.QuitCommand.Execute();
                return true;
            }
            var result = top as QuizResultViewModel;
            if (result != null)
            {
                result.QuitCommand.Execute();
                return true;
            }
            Finish(top);
            return !Finished;
        }

        private void Show(MvxViewModelRequest request)
        {
            if (request.ViewModelType == typeof(DashboardViewModel))
            {
                // DashboardView is launched single-task: an open dashboard is brought to the front,
                // the screens above it finish, and it keeps its view model.
                var open = _stack.OfType<DashboardViewModel>().LastOrDefault();
                if (open != null)
                {
                    PopAbove(open);
                    _output.WriteLine("[screen] back to the open DashboardViewModel");
                    Resume(open);
                    return;
                }
            }

            var loader = Mvx.Resolve<IMvxViewModelLoader>();
            IMvxViewModel viewModel;
            try
            {
                viewModel = loader.LoadViewModel(request, null);
            }
            catch (Exception e)
            {
                // On the phone the activity would crash; here the screen is just not opened.
                _output.WriteLine("[screen] could not open " + request.ViewModelType.Name + ": " + HostSetup.Describe(e));
                return;
            }
            _stack.Add(viewModel);
            _output.WriteLine("[screen] + " + viewModel.GetType().Name + Describe(request.PresentationValues.ToPresentationArgs()));
            Created(viewModel);
            ScreenCreated?.Invoke(viewModel);
            Resume(viewModel);
        }

        private void Created(IMvxViewModel viewModel)
        {
            // WelcomeView, EditAvatarView and QuizView override ViewNavigatedForward with Finish().
            var baseViewModel = viewModel as BaseViewModel;
            if (baseViewModel is WelcomeViewModel || baseViewModel is EditAvatarViewModel || baseViewModel is QuizViewModel)
            {
                baseViewModel.NavigatedForward = () => Finish(viewModel);
            }
            var dashboard = viewModel as DashboardViewModel;
            if (dashboard != null)
            {
                try
                {
                    SelectTab(dashboard, dashboard.SelectedTab);
                }
                catch (Exception e)
                {
                    _output.WriteLine("[screen] tab " + dashboard.SelectedTab + " failed: " + HostSetup.Describe(e));
                }
            }
        }

        private void Change(MvxPresentationHint hint)
        {
            var closeContext = hint as CloseContextPresentationHint;
            if (closeContext != null)
            {
                // RENSARIXPresenter: a top activity implementing ICloseContext handles the hint itself.
                var top = Top;
                if (top is QuestionsViewModel)
                {
                    CloseContextTo(typeof(VictimQuizViewModel));
                    return;
                }
                if (top is CaseLogActionsViewModel)
                {
                    CloseContextTo(typeof(DashboardViewModel));
                    return;
                }
                hint = new MvxClosePresentationHint(closeContext.ViewModelToClose);
            }

            var close = hint as MvxClosePresentationHint;
            if (close != null)
            {
                if (close.ViewModelToClose == null || !_stack.Contains(close.ViewModelToClose))
                {
                    _output.WriteLine("[screen] close ignored: " + (close.ViewModelToClose == null ? "null" : close.ViewModelToClose.GetType().Name) + " is not an open screen");
                    return;
                }
                PopAbove(close.ViewModelToClose);
                Finish(close.ViewModelToClose);
                return;
            }
            _output.WriteLine("[screen] presentation hint ignored: " + hint.GetType().Name);
        }

        /// <summary>StartActivity(ClearTop | SingleTop) of the target view: pops down to the nearest open one, else opens a new one.</summary>
        private void CloseContextTo(Type target)
        {
            var open = _stack.LastOrDefault(v => v.GetType() == target);
            if (open == null)
            {
                ShowViewModel(new MvxViewModelRequest(target));
                return;
            }
            PopAbove(open);
            _output.WriteLine("[screen] back to " + target.Name);
            Resume(open);
        }

        private void PopAbove(IMvxViewModel viewModel)
        {
            var index = _stack.LastIndexOf(viewModel);
            while (_stack.Count > index + 1)
            {
                var removed = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
                Forget(removed);
                _output.WriteLine("[screen] - " + removed.GetType().Name);
            }
        }

        /// <summary>Finishes a screen (wherever it is); the screen under it resumes if it was on top.</summary>
        private void Finish(IMvxViewModel viewModel)
        {
            var index = _stack.LastIndexOf(viewModel);
            if (index < 0)
            {
                return;
            }
            var wasTop = index == _stack.Count - 1;
            _stack.RemoveAt(index);
            Forget(viewModel);
            _output.WriteLine("[screen] - " + viewModel.GetType().Name);
            if (_stack.Count == 0)
            {
                if (System.Threading.Volatile.Read(ref _pendingShows) == 0)
                {
                    _output.WriteLine("[screen] no screen left: the app has finished");
                    Finished = true;
                }
                return;
            }
            if (wasTop && System.Threading.Volatile.Read(ref _pendingShows) == 0)
            {
                Resume(Top);
            }
        }

        private void Forget(IMvxViewModel viewModel)
        {
            var baseViewModel = viewModel as BaseViewModel;
            if (baseViewModel != null)
            {
                baseViewModel.NavigatedForward = null;
            }
            var dashboard = viewModel as DashboardViewModel;
            if (dashboard != null)
            {
                _tabs.Remove(dashboard);
            }
        }

        private void Resume(IMvxViewModel viewModel)
        {
            Resumed?.Invoke(viewModel);
        }

        private static string Describe(PresentationArgs args)
        {
            if (args == null)
            {
                return string.Empty;
            }
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(args.Context)) parts.Add("context " + args.Context);
            if (args.ClearBackStack) parts.Add("clear back stack");
            return parts.Count == 0 ? string.Empty : " (" + string.Join(", ", parts) + ")";
        }
    }
}
