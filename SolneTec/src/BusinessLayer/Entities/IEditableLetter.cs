/*
 * Editable letter fields (address, date, references, opening and closing sentences,
 * default-sentence flag, language and client-language choice) with a validation call. Through
 * IHasEmail the letter also exposes a client, an email and a case id.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.Library.DataTypes;

namespace SolneTec.BusinessLayer.Entities
{
    public interface IEditableLetter : IHasEmail
    {
        string Address { get; set; }
        DateTime Date { get; set; }
        string Concerning { get; set; }
        string OurReference { get; set; }
        string YourReference { get; set; }
        string IntroducingSentence { get; set; }
        string ClosingSentence { get; set; }
        bool IsDefaultClosingSentence { get; set; }
        Language Language { get; set; }
        bool UseClientLanguage { get; set; }
        DataValidation Validate();
        string GetClosingSentence();
    }
}
