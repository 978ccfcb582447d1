/*
 * Shows a chain of questions as a table and moves through it when answers are selected. The init
 * model carries the question ids through the navigation bundle. InitFromBundle must read those ids
 * before LoadTableData runs, because loading walks them in order. For each question, the table
 * gets a description section, with a live chat link when the question allows one, and then a
 * section of answers. Selecting an answer that has follow-up ids opens a new instance of this view
 * model for those ids. An answer without follow-ups closes the current context. Contact link rows
 * open their URL in the web browser, unless the link is of the Generic type.
 */
using System;
using MvvmCross.Core.ViewModels;
using Eltalia.MvvmCross.Tables;
using MvvmCross.Plugins.Messenger;
using System.Collections.Generic;
using RENSARIX.Repository;
using System.Linq;
using Eltalia.MvvmCross.Plugins.Presentation;
using RENSARIX.Core.Presenters;
using RENSARIX.Common.Models;
using RENSARIX.Common;
using Eltalia.MvvmCross.Plugins.Localization;

namespace RENSARIX.Core.ViewModels
{
    /// <summary>
    /// Passed through the bundle; the QuestionIds list decides which questions are loaded.
    /// </summary>
    public class QuestionsViewInitModel : BaseInitModel
    {
        public string QuestionId { get; set; }
        public List<string> QuestionIds { get; set; }

        public QuestionsViewInitModel()
        {
        }

        public QuestionsViewInitModel (List<string> questionIds){
            QuestionIds = questionIds;
        }

        public QuestionsViewInitModel (string questionId)
        {
            QuestionId = questionId;
        }
    }

    public class QuestionsViewModel : BaseTableViewModel
    {
        string QuestionId { get; set; }
        List<string> QuestionIds { get; set; }

        readonly IQuestionsRepository QuestionsRepository;
        readonly IContactsRepository ContactsRepository;
        readonly MvvmCross.Plugins.WebBrowser.IMvxWebBrowserTask WebBrowserTask;

        MvxCommand _closeButtonCommand;

        public MvxCommand CloseButtonCommand
        {
            get
            {
                return _closeButtonCommand ?? (_closeButtonCommand = new MvxCommand(HandleCloseButtonCommand));
            }
        }

        public QuestionsViewModel(
            IQuestionsRepository questionsRepository,
            IContactsRepository contactsRepository, 
            MvvmCross.Plugins.WebBrowser.IMvxWebBrowserTask webBrowserTask)
        {
            QuestionsRepository = questionsRepository;
            ContactsRepository = contactsRepository;
            WebBrowserTask = webBrowserTask;
        }

        /// <summary>
        /// Both ids are copied only when the bundle parses into an init model; any exception while
        /// parsing is caught, which leaves them unchanged.
        /// </summary>
        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);
            if (parameters != null)
            {
                try
                {
                    var initModel = BaseInitModel.FromBundle<QuestionsViewInitModel>(parameters);

                    if (initModel != null)
                    {
                        QuestionId = initModel.QuestionId;
                        QuestionIds = initModel.QuestionIds;
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Each question is awaited in turn, so the sections appear in the same order as
        /// QuestionIds, with each question's answers following its description.
        /// </summary>
        protected override async void LoadTableData()
        {
            foreach (string qId in QuestionIds)
            {
                // add question cell
                Question question = await QuestionsRepository.GetQuestion (qId);

                // A question with no description gets no description section, and so no live chat
                // row either; its answers can still be shown.
                if (!string.IsNullOrEmpty(question.Description))
                {
                    var questionText = new TableModelRow<string>()
                    {
                        Selectable = false,
                        TypeIdentifier = TableRowType.TextRow,
                        Model = question.Description
                    };

                    var questionSection = new TableSection(new ITableRow[] { questionText });

                    // add livechat cell if necessary
                    if (question.HasLiveChat)
                    {
                        // The live chat row uses the first contact whose type is LiveChatLink.
                        var liveChatLink = (await ContactsRepository.GetContacts()).First( link => link.ContactType == ContactType.LiveChatLink);
                        var liveChatRow = new TableModelRow<ContactLink>()
                        {
                            TypeIdentifier = TableRowType.ContactLinkRow,
                            Model =  liveChatLink
                        };
                        questionSection.Add (liveChatRow);
                    }

                    TableSource.Add(questionSection);
                }

                // add action cells
                if (question.Answers.Any())
                {
                    // There is one subtitle row per answer, so selecting one passes the Answer to
                    // HandleItemSelectedCommand.
                    var actionsSection = new TableHeaderFooterSection(question.Answers.Select(a => 
                    new TableModelRow<Answer>()
                         {
                             TypeIdentifier  = TableRowType.SubtitleRow,
                             Model = a
                         }));

                    // The footer appears when at least one answer ends the chain; for example,
                    // answers with next ids ["q2"] and null set the footer.
                    if (question.Answers.Any (a => a.NextQuestionIds == null || !a.NextQuestionIds.Any()))
                    {
                        actionsSection.Footer = Localization.GetString(StringKey.QuestionContactSubtitle);
                    }

                    TableSource.Add(actionsSection);
                }
            }
        }

        protected override void HandleItemSelectedCommand(ITableRow tableRow)
        {
            // The model row represents Answer row.
            if (tableRow is ITableModelRow<Answer>)
            {
                var answer = (tableRow as ITableModelRow<Answer>).Model;

                // the answer has a next question
                if (answer.NextQuestionIds != null && answer.NextQuestionIds.Any())
                {
                    var presentationArgs = new PresentationArgs(PresentationContext.ModalNav);

                    // Both the single next id and the full list are passed on, and the new view
                    // model loads the questions in that list.
                    var initModel = new QuestionsViewInitModel (answer.NextQuestionId) {QuestionIds = answer.NextQuestionIds};

                    // Each follow-up opens another modal instance, so the chain of answers builds
                    // a stack of question screens.
                    base.ShowViewModel<QuestionsViewModel>(initModel.ToBundle(), presentationArgs.ToBundle());

                }

                // the answer has no next question
                else
                {
                    // so close the current view
                    CloseContext();
                }
            }

            // The model row represents ContactLink row.
            if (tableRow is ITableModelRow<ContactLink>)
            {
                var contactLink = (tableRow as ITableModelRow<ContactLink>).Model;

                // Generic links are skipped; every other contact type opens its LinkUrl.
                if (contactLink.ContactType != ContactType.Generic)
                {
                    WebBrowserTask.ShowWebPage(contactLink.LinkUrl);
                }
            }
        }

        /// <summary>
        /// Closes the same context that an answer with no follow-up closes.
        /// </summary>
        private void HandleCloseButtonCommand()
        {
            CloseContext();
        }
    }
}
