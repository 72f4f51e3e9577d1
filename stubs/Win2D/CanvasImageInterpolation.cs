// Stand-in for the Win2D package (Microsoft.Graphics.Canvas), which no registry here serves.
// Written from the app's callers: ds.DrawImage(..., CanvasImageInterpolation.NearestNeighbor).
namespace Microsoft.Graphics.Canvas
{
    /// <summary>How DrawImage samples the source when it scales it.</summary>
    public enum CanvasImageInterpolation
    {
        /// <summary>Each target pixel takes the nearest source pixel (hard edges).</summary>
        NearestNeighbor = 0,
        /// <summary>Bilinear blend of the four nearest source pixels (the default of DrawImage).</summary>
        Linear = 1,
    }
}
