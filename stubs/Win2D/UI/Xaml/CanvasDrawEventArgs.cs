// Stand-in for the Win2D package (Microsoft.Graphics.Canvas.UI.Xaml.CanvasDrawEventArgs), which no registry here serves.
// Written from the app's callers: var ds = args.DrawingSession; inside a CanvasControl Draw handler.
namespace Microsoft.Graphics.Canvas.UI.Xaml
{
    public sealed class CanvasDrawEventArgs
    {
        internal CanvasDrawEventArgs(CanvasDrawingSession drawingSession)
        {
            DrawingSession = drawingSession;
        }

        /// <summary>The session to draw the control's content with.</summary>
        public CanvasDrawingSession DrawingSession { get; }
    }
}
