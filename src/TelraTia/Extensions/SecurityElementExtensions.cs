using System.Collections;
using System.Security;

namespace TelraTia.Extensions
{
    /// <summary>
    /// DOM-style lookups in a SecurityElement tree.
    /// </summary>
    public static class SecurityElementExtensions
    {
        /// <summary>
        /// Every element below element (at any depth) whose tag is tag, in document order.
        /// </summary>
        public static ArrayList GetElementsByTagName(this SecurityElement element, string tag)
        {
            ArrayList found = new ArrayList();
            AddElementsByTagName(element, tag, found);
            return found;
        }

        private static void AddElementsByTagName(SecurityElement element, string tag, ArrayList found)
        {
            if (element.Children == null)
            {
                return;
            }

            foreach (SecurityElement child in element.Children)
            {
                if (child.Tag == tag)
                {
                    found.Add(child);
                }

                AddElementsByTagName(child, tag, found);
            }
        }
    }
}
