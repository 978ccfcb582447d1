/*
 * Lists the user's quizzes in a table: a progress row on top, then a section for one of three
 * groups (available, started, complete) headed by a segment row. The segment commands call
 * ReloadTable, which stores the chosen group and rebuilds the table from repository data. Loading
 * awaits the repository, so each load takes a fresh token and only the latest load publishes its
 * sections. Selecting a quiz opens it modally: the result screen on the complete tab, the question
 * screen otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Plugins.Presentation;
using Eltalia.MvvmCross.Tables;
using RENSARIX.Common.Models;
using RENSARIX.Repository;

namespace RENSARIX.Core.ViewModels
{
	public class QuizzesViewModel : BaseTableViewModel
    {
        /// <summary>
        /// The group last chosen. It starts at the enum's default value and is kept across reloads.
        /// </summary>
        SelectedQuizzes currQuizType;
        QuizzesInfoViewModel _quizzesInfo;
        public QuizzesInfoViewModel QuizzesInfo
		{
			get { return _quizzesInfo; }
			set
			{
				_quizzesInfo = value;
				RaisePropertyChanged(() => QuizzesInfo);
			}
		}

        MvxCommand showAvailableCommand;
        public MvxCommand ShowAvailableCommand
        {
			get
			{
                return showAvailableCommand ??
					(showAvailableCommand = new MvxCommand(HandleShowAvailableCommand));
			}
		}

        MvxCommand showStartedCommand;
        public MvxCommand ShowStartedCommand
        {
			get
			{
                return showStartedCommand ??
					(showStartedCommand = new MvxCommand(HandleShowStartedCommand));
			}
		}

        MvxCommand showCompleteCommand;
        public MvxCommand ShowCompleteCommand
        {
			get
			{
                return showCompleteCommand ??
					(showCompleteCommand = new MvxCommand(HandleShowCompleteCommand));
			}
		}

        public QuizzesViewModel()
        {
            ViewTitle = Localization.GetString(StringKey.Quizzes_ViewTitle);
        }

        protected async override void LoadTableData()
        {
            // Each call gets a new id. If another load starts while this one awaits the
            // repository, the ids no longer match at the end and this load's sections are dropped,
            // so a slower earlier load cannot overwrite a newer tab choice.
            var loadingId = Guid.NewGuid();
            currentLoadingId = loadingId;

            // Cleared at once, so the old rows disappear while the new data loads.
            TableSource.Clear();

			var sections = new List<ITableSection>();

            var quizzes = await QuizzesRepository.GetQuizzesInfo();

            // A new info model is built on every load from fresh repository data, with the three
            // segment commands wired in.
            QuizzesInfo = new QuizzesInfoViewModel(
                    quizzes,
                    ShowAvailableCommand, 
                    ShowStartedCommand, 
                    ShowCompleteCommand);

            // The stored group is copied onto the new model, so the segment header keeps showing
            // the user's choice after a reload.
            QuizzesInfo.SelectedQuizzes = currQuizType;

            List<Quiz> currentQuizzes = null;
            if(QuizzesInfo.SelectedQuizzes == SelectedQuizzes.Available)
            {
                currentQuizzes = QuizzesInfo.AvailableGroup;
            }
            else if(QuizzesInfo.SelectedQuizzes == SelectedQuizzes.Started)
            {
                currentQuizzes = QuizzesInfo.StartedGroup;
            }
            else if(QuizzesInfo.SelectedQuizzes == SelectedQuizzes.Complete)
            {
                currentQuizzes = QuizzesInfo.CompleteGroup;
            }

            var quizzesProgressRow = new TableModelRow<QuizzesInfoViewModel>
            {
                TypeIdentifier = TableRowType.QuizzesProgressRow,
                Selectable = false,
                Model = QuizzesInfo
            };

			var progressSection = new TableSection(new ITableRow[] { quizzesProgressRow });

			sections.Add(progressSection);

            var quizzesSection = new TableHeaderFooterSection(currentQuizzes.Select(g => new TableModelRow<Quiz>
			{
                TypeIdentifier = TableRowType.QuizzGroupRow,
                Selectable = true,
                Model = g
			}));

            // The section header uses the segment row type and receives the same info model as the
            // progress row.
            quizzesSection.Object = QuizzesInfo;
            quizzesSection.HeaderTypeIdentifier = TableRowType.QuizzesSegmentRow;

			sections.Add(quizzesSection);

			if (loadingId == currentLoadingId)
			{
				TableSource.Sections = sections;
			}
			else
			{
				sections.Clear();
			}
        }

        protected override void HandleItemSelectedCommand(ITableRow tableRow)
        {
            var quiz = (tableRow as ITableModelRow<Quiz>)?.Model;

            var presentationArgs = new PresentationArgs(Presenters.PresentationContext.ModalNav);

            // The screen that opens depends on the current tab, not on the quiz's own state.
            if (QuizzesInfo.SelectedQuizzes == SelectedQuizzes.Complete)
            {
                ShowViewModel<QuizResultViewModel>(quiz, presentationArgs.ToBundle());
            }
            else
            {
                ShowViewModel<QuizViewModel>(quiz, presentationArgs.ToBundle());
            }
        }

        public override void HandleShowAvailableQuizzesCommand(Quiz quiz)
        {
            // A null quiz is ignored and nothing opens.
            if (quiz != null)
            {
                var presentationArgs = new PresentationArgs(Presenters.PresentationContext.ModalNav);

                ShowViewModel<QuizViewModel>(quiz, presentationArgs.ToBundle());
            }
        }

        void HandleShowAvailableCommand()
        {
            ReloadTable(SelectedQuizzes.Available);
        }

        void HandleShowStartedCommand()
        {
            ReloadTable(SelectedQuizzes.Started);
        }

		void HandleShowCompleteCommand()
		{
            ReloadTable(SelectedQuizzes.Complete);
        }

        public void ReloadTable(SelectedQuizzes? selection = null)
        {
            // A null argument keeps the current group. For example, ReloadTable() refreshes the
            // same tab, while ReloadTable(SelectedQuizzes.Started) switches to the started group
            // first.
            currQuizType = selection ?? currQuizType;
            LoadTableData();
        }
    }
}
