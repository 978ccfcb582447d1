/*
 * Extends ITableSection with settable header and footer strings plus an untyped object attached to
 * the section.
 */
using System;
using Eltalia.MvvmCross.Tables;

namespace RENSARIX.Core
{
	public interface ITableHeaderFooterSection : ITableSection
	{
		string Header { get; set; }

		string Footer { get; set; }

		object Object { get; set; }
	}
}
