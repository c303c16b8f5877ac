/*
 * Declares one operation that sets the status bar color and whether its tint is dark.
 */
namespace Valdavio.Helpers
{
    public interface IEnvironment
    {
        void SetStatusBarColor(System.Drawing.Color color, bool darkStatusBarTint);
    }
}
