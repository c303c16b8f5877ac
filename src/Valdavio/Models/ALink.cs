/*
 * Holds a link's Uri and its Parent as two settable strings.
 */
namespace Valdavio.Models
{
    public class ALink
    {
        public string Uri { get; set; }

        public string Parent { get; set; }
    }
}
