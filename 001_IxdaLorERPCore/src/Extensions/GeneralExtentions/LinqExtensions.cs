/*
 * Small collection helpers that wrap a list in a BindingList and swap a collection's contents in
 * place.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace IxdaLor.ERP.Core.Extensions.GeneralExtentions
{
    public static class LinqExtensions
    {
        public static IList<T> AsBindingList<T>(this IList<T> bindList, IList<T> target)
        {
            var bindingList = new BindingList<T>(target);
            bindList = bindingList;
            return bindingList;
        }

        public static void Replace<T>(this ICollection<T> currentCollection, IEnumerable<T> newCollection)
        {
            // Clearing before adding leaves only newCollection's items while keeping the same
            // collection instance for anyone holding it.
            currentCollection.Clear();
            foreach (var item in newCollection)
            {
                currentCollection.Add(item);
            }
        }
    }
}
