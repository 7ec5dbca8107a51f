/*
 * Holds a validity flag together with the DataStringField it concerns; both are plain settable
 * properties.
 */
using Norlania.DataAccess.AbstractClasses;

namespace Norlania.DataAccess
{
    public class ValidateResult
    {
        private bool _valid;
        private DataStringField _field;

        public bool Valid
        {
            get { return _valid; }
            set { _valid = value; }
        }

        public DataStringField Field
        {
            get { return _field; }
            set { _field = value; }
        }
    }
}
