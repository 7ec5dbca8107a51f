/*
 * A date paired with a decimal amount, held in public fields.
 */
using System;

namespace SolneTec.BusinessLayer.Entities
{
	public class AlreadyBilled
	{
		public DateTime Date;
		public decimal Amount;
	}
}
