/*
 * Runs one quiz question by question. It loads the question set, shows the current question's
 * answers, then shows the chosen answer with its explanation, tallies the outcome and advances
 * until the last step opens the result screen. Init must run first, because it resolves the
 * repository and service and sets the quiz that question loading in Start reads. Questions come
 * from the local store when the stored copy matches the quiz's update date; otherwise they come
 * from the service and are then stored. Quit and skip go through confirmation alerts, and the
 * pressed button is matched by its localized title.
 */
using System;
using System.Linq;
using RENSARIX.Common.Models;
using RENSARIX.Repository;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using Eltalia.MvvmCross.Tables;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Plugins.Alerts;
using Eltalia.MvvmCross.Plugins.Presentation;

namespace RENSARIX.Core.ViewModels
{
    public class QuizViewModel : BaseTableViewModel
    {
        // init vars
        IQuizzService QuizzesService;
        IQuizzesRepository QuizzesRepository;

        /// <summary>
        /// The answer counters and current step are written directly on this instance. The same
        /// object is handed to the result screen and published in update messages.
        /// </summary>
        Quiz Quiz;

        #region ViewModel properties

        /// <summary>
        /// Null while the user is still choosing. In that state the table shows the answer list;
        /// once set, it shows the answer and its explanation.
        /// </summary>
        QuizAnswer _selectedAnswer;
        public QuizAnswer SelectedAnswer
        {
			get { return _selectedAnswer; }
			set
			{
				_selectedAnswer = value;
				RaisePropertyChanged(() => SelectedAnswer);
			}
		}

        QuizzQuestion _quizQuestion;
        public QuizzQuestion QuizzQuestion
        {
			get { return _quizQuestion; }
			set
			{
				_quizQuestion = value;
				RaisePropertyChanged(() => QuizzQuestion);
			}
		}

        int _stepsCount;
        public int StepsCount
		{
			get { return _stepsCount; }
			set
			{
				_stepsCount = value;
				RaisePropertyChanged(() => StepsCount);
			}
		}

        int _currentStep;
        public int CurrentStep
		{
			get { return _currentStep; }
			set
			{
				_currentStep = value;
				RaisePropertyChanged(() => CurrentStep);
			}
		}

        bool _isLoading;
        public bool IsLoading
        {
			get { return _isLoading; }
			set
			{
				_isLoading = value;
				RaisePropertyChanged(() => IsLoading);
			}
		}
        #endregion

        #region ViewModel Commands
        MvxCommand _quitCommand;
        public MvxCommand QuitCommand
        {
			get
			{
                return _quitCommand ??
					(_quitCommand = new MvxCommand(HandleQuitCommand));
			}
		}

        MvxCommand _skipCommand;
        public MvxCommand SkipCommand
        {
			get
			{
                return _skipCommand ??
					(_skipCommand = new MvxCommand(HandleSkipCommand));
			}
		}

        MvxCommand yesCommand;
        public MvxCommand YesCommand
        {
			get
			{
                return yesCommand ??
					(yesCommand = new MvxCommand(HandleYesCommand));
			}
		}

        MvxCommand noCommand;
        public MvxCommand NoCommand
        {
			get
			{
                return noCommand ??
					(noCommand = new MvxCommand(HandleNoCommand));
			}
		}

        MvxCommand nextCommand;
        public MvxCommand NextCommand
        {
			get
			{
                return nextCommand ??
					(nextCommand = new MvxCommand(HandleNextCommand));
			}
		}

        #endregion

        public void Init(
            Quiz quiz)
        {
            QuizzesRepository = Mvx.Resolve<IQuizzesRepository>();
            QuizzesService = Mvx.Resolve<IQuizzService>();

            Quiz = quiz;
            // The bindable CurrentStep mirrors Quiz.CurrentStep, and GoToNext advances the two
            // together.
            CurrentStep = Quiz.CurrentStep;
        }

        void HandleSkipCommand()
        {
            var title = Localization.GetString(StringKey.QuizzSkip_Title);
            var body = Localization.GetString(StringKey.QuizzSkip_Text);

            var message = new AlertMessage(
                    this,
                    HandleAlertEvent
                )
            {
                Body = body,
                Style = AlertViewStyle.Dialog,
                Title = title
            };

            // The Close button matches neither branch in HandleAlertEvent, so it only dismisses
            // the alert. Only the Skip button advances.
            message.AddButton(new AlertButton(Localization.GetString(StringKey.Close), AlertButtonStyle.Cancel));
            message.AddButton(new AlertButton(Localization.GetString(StringKey.Skip), AlertButtonStyle.Default));

            this.ShowAlert(message);
        }

        void HandleQuitCommand()
        {
            string title = "";
            string body = "";
            string actionText = "";

            // Before the tutorial is done, the onboarding title, text and button label are used.
            // HandleAlertEvent treats either button label as a quit.
            if (!Profile.IsTutorialCompleted)
            {
                title = Localization.GetString(StringKey.QuizzQuitOnboard_Title);
                body = Localization.GetString(StringKey.QuizzQuitOnboard_Text);
                actionText = Localization.GetString(StringKey.QuizzQuitOnboardButton_Title);
            }
            else
            {
                title = Localization.GetString(StringKey.QuizzQuit_Title);
                body = Localization.GetString(StringKey.QuizzQuit_Text);
                actionText = Localization.GetString(StringKey.QuizzQuitButton_Title);
            }

            var message = new AlertMessage(
                    this,
                    HandleAlertEvent
                )
            {
                Body = body,
                Style = AlertViewStyle.Dialog,
                Title = title
            };

            message.AddButton(new AlertButton(Localization.GetString(StringKey.Close), AlertButtonStyle.Cancel));
            message.AddButton(new AlertButton(actionText, AlertButtonStyle.Default));

            this.ShowAlert(message);
        }

        /// <summary>
        /// Buttons are told apart only by comparing their title with the localized strings, so
        /// these keys must match the ones used when the alerts were built.
        /// </summary>
        void HandleAlertEvent(AlertButton button)
        {
            if(button.Title == Localization.GetString(StringKey.QuizzQuitButton_Title) ||
               button.Title == Localization.GetString(StringKey.QuizzQuitOnboardButton_Title))
            {
                // The earlier tutorial state is kept because it decides the navigation below,
                // after the flag has been set.
                var isCompletedBefore = Profile.IsTutorialCompleted;

                if(!isCompletedBefore)
                {
                    Profile.IsTutorialCompleted = true;
                }

                // A quiz without an id is not recorded as started in the repository.
                if(Quiz.QuizzId != null)
                {
                    QuizzesRepository.StartQuizz(Quiz);
                }

                // Returning users have the quiz list notified and this context closed. First-time
                // users go to the dashboard as a new root with the back stack cleared.
                if(isCompletedBefore)
                {
                    Mvx.Resolve<IMvxMessenger>()
                       .Publish(new QuizzesUpdateMessage(Quiz));

                    CloseContext();
                }
                else
                {
                    var presentationArgs = new PresentationArgs()
                    {
                        Context = Presenters.PresentationContext.Root,
                        ClearBackStack = true
                    };

                    ShowViewModel<DashboardViewModel>(null, presentationArgs.ToBundle());
                }
            }
            else if (button.Title == Localization.GetString(StringKey.Skip))
            {
                // A question skipped through the alert counts as a bad answer, and the selected
                // answer is not read.
                GoToNext(false, true);
            }
        }

        void HandleYesCommand()
        {
            // Yes always counts as a good answer. No and Next score by the selected answer's type,
            // so they need an answer to be selected.
            GoToNext(true);
        }

        void HandleNoCommand()
        {
            GoToNext();
        }

        void HandleNextCommand()
        {
            GoToNext();
        }

        /// <summary>
        /// Adds the answer to one of the quiz's three counters, then either finishes the quiz or
        /// moves to the next question. The redeem flag takes priority over skipped. Without either
        /// flag, the selected answer's type decides: Redeem adds to OK, Skip adds to bad, OK adds
        /// to good, and any other type adds nothing.
        /// </summary>
        void GoToNext(bool redeem = false, bool skipped = false)
        {
            if(redeem)
            {
                Quiz.GoodAnswersCount += 1;
            }
            else if(skipped)
            {
                Quiz.BadAnswersCount += 1;
            }
            else
            {
                if (SelectedAnswer.AnswerType == AnswerType.Redeem)
                {
                    Quiz.OKAnswersCount += 1;
                }
                else if (SelectedAnswer.AnswerType == AnswerType.Skip)
                {
                    Quiz.BadAnswersCount += 1;
                }
                else if (SelectedAnswer.AnswerType == AnswerType.OK)
                {
                    Quiz.GoodAnswersCount += 1;
                }
            }

            // On the last step, a quiz with an id is marked complete in the repository. The result
            // screen then receives this same Quiz instance with its final counts.
            if (Quiz.IsLastStep)
            {
                if(Quiz.QuizzId != null)
                {
                    QuizzesRepository.CompleteQuizz(Quiz);
                }

                ShowViewModel<QuizResultViewModel>(Quiz);

                OnNavigatedForward();
            }
            else
            {
                // The reload message carries the question just answered, because it is sent before
                // the step advances.
                Mvx.Resolve<IMvxMessenger>()
               .Publish(new ReloadTableMessage(QuizzQuestion));

                Quiz.CurrentStep = Quiz.CurrentStep + 1;
                CurrentStep = Quiz.CurrentStep;

                // The selection is cleared before the table is rebuilt, so the new question shows
                // its answer list and not the previous explanation.
                SelectedAnswer = null;
                QuizzQuestion = Quiz.CurrentQuestion;

                LoadTableData();
            }
        }

        public override void Start()
        {
            base.Start();
            LoadQuestions();
        }

        /// <summary>
        /// If the notification settings have no geo topic (null or empty), the table is refreshed
        /// and the settings screen opens modally over the quiz.
        /// </summary>
        async void CheckStateSelection()
        {
            var settingsRepo = Mvx.Resolve<ISettingsRepository>();
            var geoSettings = await settingsRepo.GetNotificationSettings();

            if(geoSettings.GeoTopic == null || geoSettings.GeoTopic.Equals(""))
            {
                var presentationArgs = new PresentationArgs(Presenters.PresentationContext.ModalNav);

                var init = new SettingsInitModel(true, true);

                LoadTableData();

                ShowViewModel<SettingsViewModel>(init.ToBundle(), presentationArgs.ToBundle());
            }
        }

        /// <summary>
        /// As an async void method, this is not awaited by Start. IsLoading stays true until the
        /// questions are set, and LoadTableData builds nothing before then.
        /// </summary>
        async void LoadQuestions()
        {
            IsLoading = true;
			
            QuizQuestionsSet questions = null;

            // A quiz without an id is replaced by the repository's default quiz. If that quiz
            // still has no id, the fallback below reads stored questions by a null id.
            if(Quiz.QuizzId == null)
            {
                Quiz = await QuizzesRepository.InitDefaultQuizQuestions();
            }

            if(Quiz.QuizzId != null)
            {
                // check quiz version
                var isAvailable = await QuizzesRepository.IsAvailableQuestions(Quiz.QuizzId);
                // Starts as the quiz's own date. When the stored set is stale, it becomes the
                // current record's date, so the newly stored set is stamped with the date it was
                // fetched against.
                long updateDate = (long)Quiz.UpdatedDate;

                if(isAvailable)
                {
                    questions = await QuizzesRepository.GetQuestions(Quiz.QuizzId);

                    var actualQuizz = await QuizzesRepository.GetQuizById(Quiz.QuizzId);

                    // Stored questions are stale when their date differs from the current quiz
                    // record's date. For example, a cache stamped 100 and a record stamped 120
                    // force a service fetch that is stored with 120.
                    if(actualQuizz != null && questions.UpdatedDate != (long)actualQuizz.UpdatedDate)
                    {
                        isAvailable = false;
                        updateDate = (long)actualQuizz.UpdatedDate;
                    }
                }

                if (!isAvailable)
                {
                    // get actual and store to db
                    var questionsList = await QuizzesService.GetQuestions(Quiz.QuizzId);

                    questions = new QuizQuestionsSet()
                    {
                        Questions = questionsList,
                        UpdatedDate = updateDate
                    };

                    await QuizzesRepository.StoreQuestions(questions, Quiz.QuizzId);
                }
            }

            // Also covers the id-less path, where no set was fetched, and an empty list returned
            // by the service.
            if(questions == null || questions.Questions.Count == 0)
            {
                questions = await QuizzesRepository.GetQuestions(Quiz.QuizzId);
            }

            // When nothing was found, the null-conditional leaves Questions null, and
            // LoadTableData then returns without building rows.
            Quiz.Questions = questions?.Questions;

            QuizzQuestion = Quiz.CurrentQuestion;

            StepsCount = Quiz.StepsCount;

            IsLoading = false;

            LoadTableData();

            // Runs after the table is built. Because it is async void, the settings check finishes
            // in the background.
            CheckStateSelection();
        }

        protected override void LoadTableData()
        {
            // Guards calls that arrive before LoadQuestions has set the questions, such as a
            // selection made while loading.
            if (Quiz == null || Quiz.Questions == null)
            {
                return;
            }

            TableSource.Clear();

            if (SelectedAnswer == null)
            {
                // One selectable row for each answer of the current question.
                var answersSection = new TableSection(QuizzQuestion.Answers.Select( g => new TableModelRow<QuizAnswer>
                    {
                        TypeIdentifier = TableRowType.QuizzDetailAnswerRow,
                        Selectable = true,
                        Model = g
                    }));

                TableSource.Add(answersSection);

                return;
            }

            var selectedAnswerRow = new TableModelRow<QuizAnswer>
            {
                TypeIdentifier = TableRowType.QuizzSelectedAnswerRow,
                Selectable = false,
                Model = SelectedAnswer
            };

            // The explanation row is bound to Next, Yes and No. All three lead to GoToNext, each
            // with different scoring.
            var explanationRow = new ActionQuizzExplanationRow<QuizAnswer>(NextCommand, YesCommand, NoCommand)
            {
                TypeIdentifier = TableRowType.QuizzExplanationRow,
                Selectable = false,
                Model = SelectedAnswer
            };

            var section = new TableSection(
                new ITableRow[]
                {
                    selectedAnswerRow,
                    explanationRow
                }
            );

            TableSource.Add(section);
        }

        protected override void HandleItemSelectedCommand(ITableRow tableRow)
        {
            var answer = (tableRow as TableModelRow<QuizAnswer>).Model;

            // A pick whose explanation text equals the current answer's is ignored, which avoids a
            // needless rebuild. The comparison is by text, not by reference.
            if(SelectedAnswer != null && SelectedAnswer.Explanation == answer.Explanation)
            {
                return;
            }

            SelectedAnswer = answer;
			LoadTableData();
        }
    }
}
