/*
 * Collects every FrameworkElement in a visual subtree whose runtime type exactly matches a given
 * type, using a depth-first walk that fills one shared list.
 */
using System.Windows;
using System.Windows.Media;


namespace IxdaLor.ERP.Wpf.Tools
{
    public static class GetAllChildElements
    {


        /// <summary>
        /// The parent itself is never checked or added; results come in depth-first pre-order, so a
        /// match precedes its matching descendants.
        /// </summary>
        public static List< FrameworkElement> GetAllChildFrameworkElement(FrameworkElement  parentElement , Type typeRequired)
        {
            List<FrameworkElement> allChildFrameworkElement = new List< FrameworkElement >();
            SearchAllChildFrameworkElement(parentElement , allChildFrameworkElement ,typeRequired);

            return allChildFrameworkElement;
        }

        private static void SearchAllChildFrameworkElement(FrameworkElement  parentFrameworkElement , List< FrameworkElement > allChildFrameworkElement, Type typeRequired)
        {
            int chileCount = VisualTreeHelper.GetChildrenCount(parentFrameworkElement);
            if (chileCount > 0) 
            {
                for (int i = 0; i < chileCount; i++)
                {
                    var child =  VisualTreeHelper.GetChild(parentFrameworkElement, i) as FrameworkElement;
                    // Non-FrameworkElement visuals are skipped together with their whole subtree,
                    // since recursion only continues from FrameworkElements.
                    if (child == null) continue;

                    // Exact type match: subclasses of typeRequired are not collected.
                    if (child.GetType().Equals(typeRequired))
                    {
                        allChildFrameworkElement.Add(child);
                    }
                    SearchAllChildFrameworkElement(child, allChildFrameworkElement, typeRequired);
                }
            }
        }

    }
}
