/*
 * Server status reply; IsSuccess compares the lower-cased text with success.
 */
using System;

namespace RENSARIX.Core
{
	public class Status
	{
		public string status { get; set; }

		public bool IsSuccess()
		{
			return status.ToLower() == "success";
		}
	}
}
