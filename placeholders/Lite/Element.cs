// Placeholder for the Lite page model (area D): only the shape the tax-engine stand-in needs to build statement pages.
using System.Collections.Generic;

namespace MELRILIX.Print.FxControlLibrary.Lite.Shared
{
    public class Element
    {
        public Element()
        {
            Children = new List<Element>();
        }

        public string Name { get; set; }

        public List<Element> Children { get; set; }
    }
}
