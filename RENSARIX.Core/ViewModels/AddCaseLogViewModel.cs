/*
 * Lets the user start a case log entry by picking a top-level category from a table or by typing a
 * search. LoadTableData fills the main table once from the repository. Those categories are kept
 * in _topLevelCategories so that a search hit, which carries only a comma-separated index path,
 * can be resolved back to real category objects. Typing updates SearchText, which schedules a
 * delayed PerformSearch, and the results are written to the separate SearchResults table. Either
 * kind of pick builds a UserCaseLogEntry path and a CaseLogCategoryInitModel, then opens the
 * category or actions screen modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using MvvmCross.Core.ViewModels;
using Eltalia.MvvmCross.Plugins.Presentation;
using RENSARIX.Repository;
using RENSARIX.Common.Models;
using RENSARIX.Core.Presenters;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Tables;

namespace RENSARIX.Core.ViewModels
{
	public class AddCaseLogViewModel : BaseTableViewModel
	{
		/// <summary>
		/// Milliseconds, as passed to Task.Delay: the text must stay unchanged this long before a
		/// search starts.
		/// </summary>
		private const int SEARCH_LATENCY = 200;

		/// <summary>
		/// Stamp of the most recent SearchText edit; each delayed search compares its own stamp
		/// with this one to know whether it is still the latest.
		/// </summary>
		private DateTime _lastSearchTextUpdate;
		private readonly ICaseLogRepository CaseLogRepository;
		/// <summary>
		/// Top-level category tree from the repository; search results are resolved against it by
		/// index, so it must keep the order LoadTableData received it in.
		/// </summary>
		private List<CaseLogCategory> _topLevelCategories;
		private Task<IEnumerable<SearchResultCategory>> _searchTask;
		/// <summary>
		/// Belongs to the latest search only; a newer search cancels the previous one and then
		/// replaces it.
		/// </summary>
		private CancellationTokenSource _searchCancellationTokenSource;
		private string _searchText;
		private bool _searchBarFocused;
		private MvxCommand _searchBarSelectedCommand;
		private MvxCommand _clearSearchCommand;
		private MvxCommand _cancelSelectedCommand;
		private MvxCommand<ITableRow> _searchItemSelected;
		private TableSource _searchResults;

		public string SearchText
		{
			// A null value reads back as an empty string and is stored that way.
			get { return _searchText ?? (_searchText = string.Empty); }
			set
			{
				_searchText = value;
				RaisePropertyChanged(() => SearchText);

				// Example: edits at 0 ms and 100 ms start two delays; the first finishes at 200 ms
				// and finds the stamp changed, so only the second, at 300 ms, searches.
				var now = DateTime.Now;
				_lastSearchTextUpdate = now;
				SearchAfterLatency(now);
			}
		}

		// Searches once the text has not changed for SEARCH_LATENCY, so the last keystroke is searched too.
		private async void SearchAfterLatency(DateTime update)
		{
			await Task.Delay(SEARCH_LATENCY);
			if (_lastSearchTextUpdate == update)
				PerformSearch();
		}

		public bool SearchBarFocused
		{
			get { return _searchBarFocused; }
			set
			{
				_searchBarFocused = value;
				RaisePropertyChanged(() => SearchBarFocused);
			}
		}

		public MvxCommand SearchBarSelectedCommand
		{
			get
			{
				// Commands are created on first read and cached, so every binding gets the same
				// instance.
				return _searchBarSelectedCommand ??
				       (_searchBarSelectedCommand = new MvxCommand(HandleSearchBarSelectedCommand));
			}
		}

		public MvxCommand ClearSearchCommand
		{
			get { return _clearSearchCommand ?? (_clearSearchCommand = new MvxCommand(HandleClearSearchCommand)); }
		}

		public MvxCommand CancelSelectedCommand
		{
			get
			{
				return _cancelSelectedCommand ??
				       (_cancelSelectedCommand = new MvxCommand(HandleCancelSelectedCommand));
			}
		}

		public MvxCommand<ITableRow> SearchItemSelectedCommand
		{
			get
			{
				return _searchItemSelected ??
				       (_searchItemSelected = new MvxCommand<ITableRow>(HandleSearchItemSelectedCommand));
			}
		}

		public TableSource SearchResults
		{
			// Separate from the base TableSource, so search hits never mix with the category rows.
			get { return _searchResults ?? (_searchResults = new TableSource()); }
		}

		public string SearchInstructionText { get; protected set; } = Localization.GetString(StringKey.AddCaseLog_SearchInstructionText);
		public string SearchPlaceholderText { get; protected set; } = Localization.GetString(StringKey.Search);

		public AddCaseLogViewModel(ICaseLogRepository caseLogRepository) : base()
		{
			ViewTitle = Localization.GetString(StringKey.AddCaseLog_ViewTitle);
			CaseLogRepository = caseLogRepository;
		}

		private MvxCommand _closeButtonCommand;
		public MvxCommand CloseButtonCommand
		{
			get { return _closeButtonCommand ?? (_closeButtonCommand = new MvxCommand(HandleCloseButtonCommand)); }
		}

		private void HandleCloseButtonCommand()
		{
			CloseContext();
		}

		private void HandleClearSearchCommand()
		{
			SearchText = string.Empty;
		}

		private void HandleCancelSelectedCommand()
		{
			SearchBarFocused = false;
		}

		private void HandleSearchBarSelectedCommand()
		{
			SearchBarFocused = true;
		}

		protected async override void LoadTableData()
		{
			_topLevelCategories = new List<CaseLogCategory>();
			var categoriesSection = new TableSection();

			// Awaited before any section is added, so the table fills only once the categories
			// have loaded.
			this._topLevelCategories.AddRange(await this.CaseLogRepository.GetNewCaseLog());

			var searchInstruction = new TableModelRow<string>()
			{
				Selectable = false,
				TypeIdentifier = TableRowType.TextRow,
				Model = this.SearchInstructionText,
			};

			// Section order: the non-selectable instruction text comes first, then one selectable
			// row per top-level category.
			var searchInstructionSection = new TableSection(searchInstruction);
			this.TableSource.Add(searchInstructionSection);

			foreach (var topLevelCategory in this._topLevelCategories)
			{
				var categoryRow = new TableModelRow<CaseLogCategory>()
				{
					TypeIdentifier = TableRowType.CategoryRow,
					Selectable = true,
					Model = topLevelCategory,
				};
				categoriesSection.Add(categoryRow);
			}
			this.TableSource.Add(categoriesSection);
		}

		protected override void HandleItemSelectedCommand(ITableRow tableRow)
		{
			// Rows that are not category rows, such as the instruction text, give a null model and
			// are ignored.
			var model = (tableRow as ITableModelRow<CaseLogCategory>)?.Model;
			if(model == null) return;
			var presentationArgs = new PresentationArgs(PresentationContext.ModalNav);
			// A fresh entry is titled after the chosen category and starts its path with it.
			var logEntry = new UserCaseLogEntry { Title = model.Title };
			logEntry.Categories.Add(new UserCaseLogCategory { Id = model.Id, Title = model.Title });

			var initObj = new CaseLogCategoryInitModel(model, logEntry);
			// Custom-actions categories go straight to the actions screen; every other top-level
			// pick opens the category screen, whether or not it has children.
			if (model.IsCustomActionsCategory)
			{
				this.ShowViewModel<CaseLogActionsViewModel>(initObj.ToBundle(), presentationArgs.ToBundle());
				return;
			}

			this.ShowViewModel<CaseLogCategoryViewModel>(initObj.ToBundle(), presentationArgs.ToBundle());
		}

		private void HandleSearchItemSelectedCommand(ITableRow tableRow)
		{
			var searchResult = (tableRow as ITableModelRow<SearchResultCategory>).Model;
			var logEntry = new UserCaseLogEntry();
			// IndexString is a path of positions through the tree: "2,0" takes
			// _topLevelCategories[2], then that category's Categories[0].
			string[] indexes = searchResult.IndexString.Split(new char[] { ',' });
			var categories = _topLevelCategories;
			CaseLogCategory selectedCategory = null;

			foreach (var index in indexes)
			{
				var i = int.Parse(index);
				// An out-of-range index is skipped without descending, so the next index is
				// applied to the same level.
				if (categories == null || categories.Count <= i) continue;
				selectedCategory = categories[i];
				// The entry is titled after the first resolved level, and every resolved level is
				// appended to its path.
				if (logEntry.Title == null)
					logEntry.Title = selectedCategory.Title;
				logEntry.Categories.Add(new UserCaseLogCategory {Id = selectedCategory.Id, Title = selectedCategory.Title});
				categories = selectedCategory.Categories;
			}
			// No index resolved, so nothing is opened.
			if (selectedCategory == null) return;

			var presentationArgs = new PresentationArgs(PresentationContext.ModalNav);
			var initObj = new CaseLogCategoryInitModel(selectedCategory, logEntry);

			// A category with children opens another category level unless it is a custom-actions
			// category; one with actions, an ActionsId or the custom-actions flag opens the
			// actions screen; anything else opens nothing.
			if (selectedCategory.Categories.Count > 0 && !selectedCategory.IsCustomActionsCategory)
				this.ShowViewModel<CaseLogCategoryViewModel>(initObj.ToBundle(), presentationArgs.ToBundle());
			else if (selectedCategory.Actions.Count > 0 || !string.IsNullOrEmpty(selectedCategory.ActionsId) || selectedCategory.IsCustomActionsCategory)
			{
				// The action list of the shared category object inside _topLevelCategories is
				// replaced with CloneClean copies; the bundle is serialized afterwards, so it
				// carries the copies.
				if (selectedCategory.Actions.Count > 0)
					selectedCategory.Actions = selectedCategory.Actions.Select(x => 
						x.CloneClean()).ToList();
				
				this.ShowViewModel<CaseLogActionsViewModel>(initObj.ToBundle(), presentationArgs.ToBundle());
			}
		}

		private void PerformSearch()
		{
			// Cancellation is requested only while the previous task reports Running; its token
			// source is replaced in either case.
			if (_searchTask != null && _searchTask.Status == TaskStatus.Running && _searchCancellationTokenSource != null)
				_searchCancellationTokenSource.Cancel();

			_searchCancellationTokenSource = new CancellationTokenSource();
			_searchTask = this.CaseLogRepository.Search(SearchText, _searchCancellationTokenSource.Token);

			// Cancellation is turned into a null result, so the continuation below still runs and
			// clears the results.
			Task.Run(async () =>
			{
				IEnumerable<SearchResultCategory> results = null;
				try
				{
					results = await _searchTask;
				}
				catch (TaskCanceledException)
				{
					// This exception is expected when search results are changing rapidly
				}
				catch (OperationCanceledException)
				{
				}

				return results;
			}).ContinueWith((task) =>
			{
				var sections = new List<ITableSection>();
				var results = new List<ITableRow>();

				if (task.Status == TaskStatus.RanToCompletion)
				{
					var itemResults = task.Result;

					if (itemResults != null && itemResults.Count() > 0)
					{
						var resultSection = new TableSection();

						foreach (var item in itemResults)
						{
							var searchRow = new TableModelRow<SearchResultCategory>()
							{
								TypeIdentifier = TableRowType.SearchResultRow,
								Selectable = true,
								Model = item,
							};
							results.Add(searchRow);
						}
					}
				}

				// Exactly one section is always set, empty when the search was cancelled, faulted
				// or found nothing, so stale hits disappear.
				sections.Add(new TableSection(results));
				SearchResults.Sections = sections;
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}
	}
}
