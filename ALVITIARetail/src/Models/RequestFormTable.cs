/*
 * Maps the request_form table to RequestFormModel, registering its single title column as a
 * string.
 */
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using System;

namespace ALVITIA.Models
{
	public sealed class RequestFormTable : Table
	{
		public RequestFormTable() :base( "request_form", typeof( RequestFormModel))
		{
			AddMapping("request_form_title", typeof(String));
		}
	}
}
