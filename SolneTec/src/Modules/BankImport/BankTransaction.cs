/*
 * Holds one booked statement entry. Receiving is the negation of Paying over the same stored flag,
 * so setting either one changes both.
 */
using System;

namespace SolneTec.Modules.BankImport;

public class BankTransaction
{
    public string Camt053EntryRef { get; set; }
    public DateTime Date { get; set; }
    public decimal Amount { get; set; }
    public bool Paying { get; set; }
    public bool Receiving { get { return !Paying; } set { Paying = !value; } }
    public string NameCounterParty { get; set; }
    public string Description { get; set; }
}
