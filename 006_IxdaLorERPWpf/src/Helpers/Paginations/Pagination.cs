/*
 * Declares a class that holds no state and whose constructor does nothing.
 */
namespace IxdaLor.ERP.Wpf.Helpers.Paginations
{
    public class Pagination
    {
        public Pagination()
        {

        }
    }
}
