/*
 * Holds one VAT code string per tax category. The exporters set the categories their accounting
 * system needs, and any category left unset stays an empty string.
 */
using System.Net.Mail;
using Norlania.Library.DataTypes;
using MsgReader;
using SolneTec.BusinessLayer.Entities;
using SolneTec.Modules;

namespace SolneTec.BusinessLayer.Export.Invoices
{
	public class DefaultVatCodes
	{
		public string Zero = string.Empty;
		public string Low = string.Empty;
		public string OldHigh_2001JAN_2012SEP = string.Empty;
		public string High = string.Empty;
		public string Other = string.Empty;
		public string ShiftedInsideEU = string.Empty;
		public string NoVatOutsideEU = string.Empty;
	}
}
