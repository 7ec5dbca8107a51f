/*
 * Holds a template's name together with its content stream, keeping the caller's stream reference
 * as it is.
 */
using System.IO;

namespace SolneTec.BusinessLayer
{
    public class CombineTemplate
    {
        public string Name;
        public Stream Content;

        public CombineTemplate(string name, Stream content)
        {
            Name = name;
            Content = content;
        }
    }
}
