/*
 * Shows the score bands as a table: a header row for the band matching the user's total score,
 * above one row for each band from the score info repository. The header's close command ends the
 * presentation context. The automatic variant also closes this view model.
 */
namespace RENSARIX.Core.ViewModels
{
	using System.Linq;
	using MvvmCross.Core.ViewModels;
	using MvvmCross.Plugins.Messenger;
	using MvvmCross.Platform;
	using Eltalia.MvvmCross.Tables;
	using Eltalia.MvvmCross.Plugins.Localization;
	using RENSARIX.Common.Models;
	using RENSARIX.Repository;
	using RENSARIX.Core.Presenters;

	
	public class ScoreInfoViewModel : BaseTableViewModel
	{		
		readonly IScoreInfoRepository ScoreInfoRepository;
				
		public ScoreInfoViewModel(IScoreInfoRepository scoreInfoRepository)
		{
			ScoreInfoRepository = scoreInfoRepository;			
		}
		
		//Properties and commands
		
		MvxCommand<ActionScoreInfoHeaderRow<ScoreInfo>> _closeScoreInfoCommand;
		public MvxCommand<ActionScoreInfoHeaderRow<ScoreInfo>> CloseScoreInfoCommand
		{
			get
			{
				return _closeScoreInfoCommand ?? (_closeScoreInfoCommand = new MvxCommand<ActionScoreInfoHeaderRow<ScoreInfo>>(HandleCloseScoreInfoCommand));
			}
		}

		MvxCommand<ActionScoreInfoHeaderRow<ScoreInfo>> _closeScoreInfoAutomaticCommand;
		public MvxCommand<ActionScoreInfoHeaderRow<ScoreInfo>> CloseScoreAutomaticInfoCommand
		{
			get
			{
				return _closeScoreInfoAutomaticCommand ?? (_closeScoreInfoAutomaticCommand = new MvxCommand<ActionScoreInfoHeaderRow<ScoreInfo>>(HandleCloseScoreInfoAutomaticCommand));
			}
		}
		
		//Data loading	
		
		protected override async void LoadTableData()
		{
			var scoreInfoGroups = await ScoreInfoRepository.GetScoreInfoGroups();
			var userScore = await Mvx.Resolve<IQuizzesRepository>().GetTotalScore();
			var scoreType = Profile.GetScoreType(userScore);

			// The header model is null when no group carries the computed band, for example
			// NoScore before the tutorial is completed.
			var scoreInfoRow = new ActionScoreInfoHeaderRow<ScoreInfo>(CloseScoreInfoCommand)
			{ 
				Selectable = false, 
				TypeIdentifier = TableRowType.ScoreInfoHeaderRow, 
				Model = scoreInfoGroups.FirstOrDefault(i => i.ScoreType == scoreType)
			};

			var scoreTable = new TableHeaderFooterSection(scoreInfoGroups.Select(g => new TableModelRow<ScoreInfo>
			{
				TypeIdentifier = TableRowType.ScoreInfoRow,
				Model = g,
				Selectable = false
			}));
			
			//Set header
			scoreTable.Insert(0, scoreInfoRow);
			
			// The section is appended without clearing TableSource first, so every LoadTableData
			// call adds one more section.
			TableSource.Add(scoreTable);
		}

		//Table actions and data accessors

		protected override void HandleItemSelectedCommand(ITableRow tableRow)
		{
			
		}
		
		void HandleCloseScoreInfoCommand(ActionScoreInfoHeaderRow<ScoreInfo> actionRow)
		{
			CloseContext();
		}	
		
		void HandleCloseScoreInfoAutomaticCommand(ActionScoreInfoHeaderRow<ScoreInfo> actionRow)
		{
			CloseContext();
			Close(this);
		}	
	}
}
