/*
 * Base for view models shown as tables. It owns one lazily created TableSource and selection
 * command, and on Start it calls LoadTableData, which subclasses implement to fill the source. Row
 * selection is routed to the subclass's HandleItemSelectedCommand.
 */
using System;
using MvvmCross.Core.ViewModels;
using Eltalia.MvvmCross.Plugins.Alerts;
using Eltalia.MvvmCross.Plugins.Presentation;
using Eltalia.MvvmCross.Plugins.Presentation.Models;
using Eltalia.MvvmCross.Tables;
using RENSARIX.Common.Models;
using RENSARIX.Core.Presenters;

namespace RENSARIX.Core.ViewModels
{
	public abstract class BaseTableViewModel : BaseViewModel
	{
		protected Guid currentLoadingId;

		TableSource _tableSource;
		public TableSource TableSource
		{
			get { return _tableSource ?? (_tableSource = new TableSource()); }
		}

		MvxCommand<ITableRow> _itemSelectedCommand;
		public MvxCommand<ITableRow> ItemSelectedCommand
		{
			get
			{
				if (_itemSelectedCommand != null) return _itemSelectedCommand;
				_itemSelectedCommand = new MvxCommand<ITableRow>(HandleItemSelectedCommand);
				return _itemSelectedCommand;
			}
		}

		public override void Start()
		{
			// Base start-up runs first, so the table is filled only after it.
			base.Start();

			LoadTableData();
		}


		protected abstract void LoadTableData();
		protected abstract void HandleItemSelectedCommand(ITableRow tableRow);
	}
}
