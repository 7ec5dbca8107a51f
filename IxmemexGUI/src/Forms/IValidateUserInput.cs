using Norlania.BusinessLogic;

namespace Ixmemex.GUI.Forms
{
    /// <summary>
    /// Interface for controls that can validate the user's input
    /// </summary>
    public interface IValidateUserInput
    {
        /// <summary>
        /// Method for checking if the user input for a form supports all
        /// business rules
        /// </summary>
        /// <returns>Returns a <see cref="DataValidation"/></returns>
        DataValidation ValidateUserInput();
    }
}
