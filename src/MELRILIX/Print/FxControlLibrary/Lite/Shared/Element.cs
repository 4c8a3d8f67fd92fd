using System;
using System.Collections.Generic;

namespace MELRILIX.Print.FxControlLibrary.Lite.Shared
{
    /// <summary>
    /// Base of every node of the Lite page model. A document's children are its pages, a page's
    /// children are the elements read from its layout. Slots may be set to null to drop a page
    /// while keeping the indexes of the others.
    /// </summary>
    public class Element : IDisposable
    {
        private List<Element> m_children = new List<Element>();

        public string Name { get; set; }

        public List<Element> Children
        {
            get { return m_children; }
            set { m_children = value; }
        }

        public bool HasChildren
        {
            get { return m_children != null && m_children.Count > 0; }
        }

        /// <summary>
        /// Releases what the children hold. A document keeps its page slots, so its page counts
        /// stay readable after it is disposed.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_children != null)
            {
                foreach (Element child in m_children)
                {
                    if (child != null)
                    {
                        child.Dispose();
                    }
                }
            }
        }
    }
}
