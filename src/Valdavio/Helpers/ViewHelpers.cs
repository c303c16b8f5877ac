/*
 * Extension methods that find a view's position relative to its top ancestor and turn the result
 * into an integer System.Drawing rectangle.
 */
using Xamarin.Forms;

namespace Valdavio.Helpers
{
    public static class ViewHelpers
    {
        public static Xamarin.Forms.Rectangle GetAbsoluteBounds(this View element)
        {
            // Only X and Y accumulate; width and height stay the element's own, and ancestors that
            // are not View add nothing.
            Element ret = element;
            var b = new Rectangle(element.X + element.Margin.Left, element.Y + element.Margin.Top, element.Width, element.Height);
            while (ret.Parent != null)
            {
                ret = ret.Parent;
                if (ret is View p)
                {
                    // Example: an element with X=10 and left margin 5 inside a parent with X=20
                    // and margin 0 gives X=35.
                    var pBounds = new Rectangle(p.X + p.Margin.Left, p.Y + p.Margin.Top, p.Width, p.Height);
                    b.X = b.X + pBounds.X;
                    b.Y = b.Y + pBounds.Y;
                }
            }
            return b;

        }

        public static System.Drawing.Rectangle ToSystemRectangle(this Xamarin.Forms.Rectangle rect)
        {
            // The int casts truncate toward zero, so 12.9 becomes 12 and -0.5 becomes 0.
            return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }
    }
}
