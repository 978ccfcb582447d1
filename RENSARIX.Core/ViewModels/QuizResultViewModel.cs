/*
 * Shows the result of a finished quiz as a two-row table: an avatar row with the score fraction
 * and the profile's score type, then a result row whose action runs the quit command. Init stores
 * the quiz before Start runs. Start saves whether the tutorial was already done, then marks it
 * done, and that saved value later decides where quitting leads. When the profile is flagged out
 * of date, Start awaits an up-to-date check. If the check passes, it clears the flag and registers
 * quiz notifications.
 */
using System;
using RENSARIX.Common.Models;
using RENSARIX.Repository;
using RENSARIX.Core.Models;
using Eltalia.MvvmCross.Plugins.Presentation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables;

namespace RENSARIX.Core.ViewModels
{
    public class QuizResultViewModel : BaseTableViewModel
    {
        /// <summary>
        /// Tutorial state as read at the start of Start, before Start sets it to true.
        /// HandleQuitCommand needs this earlier value, not the current profile value.
        /// </summary>
        bool tutorialCompleted;

        Quiz Quiz; 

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

        #endregion

        public void Init(
            Quiz quiz)
        {
            Quiz = quiz;

            CalculateScore();

        }

        public async override void Start()
        {
            // Read before the profile flag is overwritten below; reversing these steps would
            // always make the quit path act as for a returning user.
            tutorialCompleted = Profile.IsTutorialCompleted;

            if(!tutorialCompleted)
            {
                Profile.IsTutorialCompleted = true;
            }

            base.Start();

            if (Profile.IsOutOfDate)
            {
                var isUpToDate = CheckUserIsUpToDate();

                if (await isUpToDate)
                {
                    Profile.IsOutOfDate = false;
                    TryRegisterQuizNotifications();
                }
            }
        }

        void CalculateScore()
        {
            var goodAnswers = Quiz.GoodAnswersCount;
            var okAnswers = Quiz.OKAnswersCount;
            var badAnswers = Quiz.BadAnswersCount;

            var sum = goodAnswers + okAnswers + badAnswers;
        }

        void HandleQuitCommand()
        {
            // The quiz is marked complete on either quit path.
            Quiz.IsComplete = true;

            // Users who had not finished the tutorial when this screen started go to the dashboard
            // as a new root with the back stack cleared. Others have listeners told about the quiz
            // change, and this context closes.
            if (!tutorialCompleted)
            {
                var presentation = new PresentationArgs()
                {
                    Context = Presenters.PresentationContext.Root,
                    ClearBackStack = true,
                };

                ShowViewModel<DashboardViewModel>(null, presentation.ToBundle());
            }
            else
            {
                Mvx.Resolve<IMvxMessenger>()
                   .Publish(new QuizzesUpdateMessage(Quiz));

                CloseContext();
            }

        }

        protected override void HandleItemSelectedCommand(ITableRow tableRow)
        {
        }

        protected async override void LoadTableData()
        {
            // The score is the share of good answers. For example, 3 good, 1 OK and 1 bad gives 3
            // / 5 = 0.6. When all three counts are zero, the float division gives NaN and does not
            // throw.
            var sum = Quiz.GoodAnswersCount + Quiz.OKAnswersCount + Quiz.BadAnswersCount;
            var score = (float)Quiz.GoodAnswersCount / sum;
            var scoreType = Profile.GetScoreType(score);

            var quizResult = new QuizResults()
            {
                Score = score,
                AvatarImageName = Profile.Avatar.ImageName,
                ScoreType = scoreType
            };

            var avatarRow = new TableModelRow<QuizResults>
            {
                TypeIdentifier = TableRowType.QuizzAvatarRow,
                Model = quizResult,
                Selectable = false
            };

            // The result row carries the quit command, so leaving from this table goes through
            // HandleQuitCommand.
            var resultRow = new ActionHomeAvatarRow<Quiz>(QuitCommand)
            {
                TypeIdentifier = TableRowType.QuizzResultRow,
                Model = Quiz,
                Selectable = false
            };

            var section = new TableSection(new ITableRow[]
                    {
                        avatarRow,
                        resultRow,
                    }
            );

            TableSource.Add(section);
        }
    }
}
