namespace Norlania.Library.Printing
{
	/// <summary>
	/// Supplies the values of template variables "[%prefix.name%]" for one prefix.
	/// </summary>
	public interface IPrintingVariableDefinition
	{
		string Prefix { get; }
		string GetValue(string variableName);
	}

	/// <summary>
	/// A variable definition that also decides template conditions.
	/// </summary>
	public interface IPrintingIfVariableDefinition
	{
		bool CheckCondition(string condition);
	}
}
