using SolneTec.BusinessLayer.Entities;

namespace Ixmemex.GUI.GridControls
{
    /// <summary>
    /// This interface provides methods for looking up abbreviations
    /// </summary>
    public interface IAbbreviationGrid
    {
        /// <summary>
        /// Returns a <see cref="IAbbreviation"/> with abbreviation corresponding to the input
        /// </summary>
        /// <param name="abbreviation">A <c>string</c> containing the abbreviation</param>
        /// <returns>The matching <see cref="IAbbreviation"/></returns>
        IAbbreviation GetAbbreviationObjectByAbbreviation(string abbreviation);

        /// <summary>
        /// Returns a <see cref="IAbbreviation"/> with description corresponding to the input
        /// </summary>
        /// <param name="description">A <c>string</c> containing the description</param>
        /// <returns>The matching <see cref="IAbbreviation"/></returns>
        IAbbreviation GetAbbreviationObjectByDescription(string description);
    }
}
