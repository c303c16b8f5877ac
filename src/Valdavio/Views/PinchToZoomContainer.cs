/*
 * Pinch-to-zoom wrapper for its content. A pinch's start records the scale and pins the anchor to
 * the top-left corner. Updates grow the scale and shift the content so the pinch point stays under
 * the fingers. Completion stores the shift as the offset the next pinch builds on.
 */
using System;
using Xamarin.Forms;

namespace Valdavio.Views
{
    public class PinchToZoomContainer : ContentView
    {
        double currentScale = 1;
        double startScale = 1;
        double xOffset = 0;
        double yOffset = 0;

        public PinchToZoomContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null)
                return;

            if (e.Status == GestureStatus.Started)
            {
                startScale = Content.Scale;
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            else if (e.Status == GestureStatus.Running)
            {
                // e.Scale is the change since the previous update, weighted by the start scale: at
                // start scale 2, an update of 1.1 adds 0.2.
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(1, currentScale);

                // Move the content so the pinch's origin stays under the fingers (only once it has been laid out)
                if (Width > 0 && Height > 0 && Content.Width > 0 && Content.Height > 0)
                {
                    var renderedX = Content.X + xOffset;
                    var originX = (e.ScaleOrigin.X - renderedX / Width) * (Width / (Content.Width * startScale));
                    var renderedY = Content.Y + yOffset;
                    var originY = (e.ScaleOrigin.Y - renderedY / Height) * (Height / (Content.Height * startScale));

                    var targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                    var targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                    // Keeps the translation within -(size × (scale − 1))..0, e.g. -300..0 at width
                    // 300 and scale 2, so the content always covers its unscaled box.
                    Content.TranslationX = Math.Min(0, Math.Max(targetX, -Content.Width * (currentScale - 1)));
                    Content.TranslationY = Math.Min(0, Math.Max(targetY, -Content.Height * (currentScale - 1)));
                }

                Content.Scale = currentScale;
            }
            else if (e.Status == GestureStatus.Completed)
            {
                // A cancelled pinch never reaches here, so the offset stays from the last
                // completed one.
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }
    }
}
