/*
 * Read-only letter contents ready for output: address, date, references, case numbers, opening
 * sentence, a method for the closing sentence, language, head and sender. Through IHasEmail it
 * also carries a client, an email and a case id.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public interface ILetterObject : IHasEmail
    {
        Guid Id { get; }
        string Address { get; }
        DateTime Date { get; }
        string Concerning { get; }
        string OurReference { get; }
        string YourReference { get; }
        string CaseNumbers { get; }
        string IntroducingSentence { get;}
        string GetClosingSentence();
        Language Language { get; }
        string Head { get; }
        ILetterSender Sender { get; }
    }
}
