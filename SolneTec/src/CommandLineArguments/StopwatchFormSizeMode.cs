namespace SolneTec.CommandLineArguments
{
	/// <summary>
	/// States for form size of the stopwatch form
	/// </summary>
	public enum StopwatchFormSizeMode
	{
		/// <summary>
		/// First member, so it is zero and the default value of this enum.
		/// </summary>
		Basic,
		Min,
		Full
	}
}
