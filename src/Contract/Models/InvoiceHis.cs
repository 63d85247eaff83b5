/*
 * Declares the InvoiceHis model type, which has no members and so carries no data.
 */
namespace peldavik.windows.dzfp.Contract.Models
{
    public class InvoiceHis
    {
    }
}
