/*
 * Shows the question groups from the repository as a single section, with localized header and
 * footer text. Selecting a group opens QuestionsViewModel in a modal navigation context. The
 * group's QuestionId is passed both as the init id and as a one-element id list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENSARIX.Repository;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables;
using RENSARIX.Common.Models;
using Eltalia.MvvmCross.Plugins.Presentation;
using RENSARIX.Core.Presenters;

namespace RENSARIX.Core.ViewModels
{
    public class VictimQuizViewModel : BaseTableViewModel
    {
        readonly IQuestionsRepository QuestionsRepository;

        public VictimQuizViewModel
        (
            IQuestionsRepository questionsRepository
        )
        {
            QuestionsRepository = questionsRepository;
            ViewTitle = Localization.GetString(StringKey.VictimQuiz_ToolbarTitle);
        }

        protected override async void LoadTableData()
        {
            var questionGroups = await QuestionsRepository.GetQuestionGroups();

            var rows = questionGroups
                .Select(g => new TableModelRow<QuestionGroup>() { TypeIdentifier = TableRowType.SubtitleRow, Model = g });

            var section = new TableHeaderFooterSection(rows);
            section.HeaderStyleIdentifier = TableItemStyle.Centered;
            section.Header = Localization.GetString(StringKey.VictimQuizViewDescription1);
            section.Footer = Localization.GetString(StringKey.VictimQuizViewDescription2);

            // Add appends the section to whatever TableSource already holds; this method clears
            // nothing.
            TableSource.Add(section);
        }

        protected override void HandleItemSelectedCommand(ITableRow tableRow)
        {
            // For a row that is not a QuestionGroup model row, rowModel and questionId are null.
            // The view is still shown, with a null id and a list that holds one null.
            var rowModel = (tableRow as ITableModelRow<QuestionGroup>)?.Model;
            var questionId = rowModel?.QuestionId;

            // This is passed as the second bundle so the presenter shows the questions view in a
            // modal navigation context.
            var presentationArgs = new PresentationArgs(PresentationContext.ModalNav);
            var questionGroupIds = new List<string>() { questionId };

            var initModel = new QuestionsViewInitModel(questionId)
            {
                QuestionIds = questionGroupIds
            };

            ShowViewModel<QuestionsViewModel>(initModel.ToBundle(), presentationArgs.ToBundle());
        }
    }
}
