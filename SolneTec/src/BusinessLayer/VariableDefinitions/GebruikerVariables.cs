/*
 * Maps Dutch "gebruiker.*" template names, compared in lower case, onto the "user.*" names handled
 * by UserVariables, for the user that is current when the instance is created.
 */
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;
using System;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
    public class GebruikerVariables: UserVariables
	{
		#region Constructors

		public GebruikerVariables(Language language)
		{
			// The current user is captured once, so a later change of the current user is not seen
			// by this instance.
			_user = GlobalMethods.CurrentUser;
			_language = language;
		}

		#endregion

		#region Methods

		public override string GetValue(string variableName)
		{
			if (_user == null)
			{
				return "ERROR: No user set.";
			}

			switch (variableName.ToLower())
			{
				case "gebruiker.naam":
					return base.GetValue("user.name");
				case "gebruiker.telefoon":
					return base.GetValue("user.phone");
				case "gebruiker.email":
					return base.GetValue("user.email");
				case "gebruiker.code":
					return base.GetValue("user.code");
				case "gebruiker.naam_zonder_titels":
					return base.GetValue("user.name_without_titles");
				case "gebruiker.dhr_mevr":
					return base.GetValue("user.mr_ms");
				case "gebruiker.deheer_mevrouw":
					// Passed through under the same Dutch-style key, which the base handles
					// directly.
					return base.GetValue("user.deheer_mevrouw");
				default:
					return "ERROR: Unknown variable name '" + variableName + "'.";
			}
		}

		#endregion

		#region Properties
		
		public override string Prefix
		{
			get
			{
				return "gebruiker";
			}
		}

		#endregion
	}
}
