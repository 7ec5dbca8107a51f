/*
 * Answers "user." template variables from a User, lower-casing names so matching ignores case; an
 * unset user or an unknown name yields an error text instead of an exception.
 */
using SolneTec.BusinessLayer.Entities;
using Norlania.Library.DataTypes;
using Norlania.Library.Printing;

namespace SolneTec.BusinessLayer.VariableDefinitions
{
    public class UserVariables : IPrintingVariableDefinition
    {
        protected User _user;
        protected Language _language;

        public UserVariables()
        {
        }

        /// <summary>
        /// Takes the current user from GlobalMethods; the parameterless constructor leaves the user
        /// unset until the User property is assigned.
        /// </summary>
        public UserVariables(Language language)
        {
            _user = GlobalMethods.CurrentUser;
        	_language = language;
        }

        public User User
        {
            get { return _user; }
            set { _user = value; }
        }

		public Language Language
		{
			get { return _language; }
			set { _language = value; }
		}

		public virtual string GetValue(string variableName)
        {
            if (_user == null)
            {
                return "ERROR: No user set.";
            }

            switch (variableName.ToLower())
            {
                case "user.name":
                    return _user.FullName;

                case "user.phone":
                    return _user.PhoneNumber;

                case "user.email":
                    return _user.Email;

                case "user.code":
                    return _user.ShortName;

                case "user.name_without_titles":
                    return _user.NameWithoutTitles;

                case "user.mr_ms":
                	// Only the honorific depends on the language set here; the de heer/mevrouw
                	// form is taken as is.
                	return _user.Gender.Honorific(_language);

                case "user.deheer_mevrouw":
                    return _user.Gender.DeHeerMevrouw;

                default:
                    return "ERROR: Unknown variable name '" + variableName + "'.";
            }
        }

        public virtual string Prefix
        {
            get { return "user"; }
        }
    }
}
