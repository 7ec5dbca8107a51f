/*
 * Lets an object return a DataValidation result for a deletion check.
 */
namespace Norlania.BusinessLogic
{
    public interface IDeletableBusinessObject
    {
        DataValidation DeleteValidation();
    }
}
