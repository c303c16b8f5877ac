/*
 * Declares an asynchronous operation that displays the PDF found at a given file path.
 */
using System.Threading.Tasks;

namespace Valdavio.Helpers
{
    public interface IOpenPDFHelper
    {
        Task ViewPdf(string filePath);
    }
}
