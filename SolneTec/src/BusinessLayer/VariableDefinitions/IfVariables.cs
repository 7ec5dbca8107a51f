/*
 * Answers printing if-conditions by name, ignoring case: "conditiontrue" gives true, and
 * "conditionfalse" or any unknown name gives false.
 */
using Norlania.Library.Printing;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
    public class IfVariables : IPrintingIfVariableDefinition
    {
        public bool CheckCondition(string variableName)
        {
            switch (variableName.ToLower())
            {
                case "conditionfalse":
                    return false;

                case "conditiontrue":
                    return true;

                default:
                    return false;
            }
        }
    }
}
