/*
 * Table section with a header, a footer and an arbitrary attached object. Header and Object raise
 * property change on set. Footer is a plain property, so bound views do not see later Footer
 * changes.
 */
using System;
using System.Collections.Generic;
using Eltalia.MvvmCross.Tables;

namespace RENSARIX.Core
{
	public class TableHeaderFooterSection : TableSection, ITableHeaderFooterSection
	{
		private string _header;
		private object _object;

		#region Constructors

		public TableHeaderFooterSection()
		{
		}

		public TableHeaderFooterSection(IEnumerable<ITableRow> rows) : base(rows)
		{
		}

		#endregion

		public string Header
		{
			get { return _header; }
			set
			{
				_header = value;
				RaisePropertyChanged(() => Header);
			}
		}

        public string Footer { get; set; }

		public object Object
		{
			get { return _object; }
			set
			{
				_object = value;
				RaisePropertyChanged(() => Object);
			}
		}
	}
}
