/*
 * Base class holding the style definitions shared by documents and templates.
 */
namespace Norlania.Library.Printing
{
    public class DocumentOrTemplate
    {
        protected StyleDefinitions _styles;

        public StyleDefinitions Styles
        {
            get { return this._styles; }
            set { this._styles = value; }
        }
    }
}
