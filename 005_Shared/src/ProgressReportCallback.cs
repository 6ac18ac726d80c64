namespace Shared
{
    /// <summary>
    /// Progress as a count of steps done out of a total.
    /// </summary>
    public delegate void ProgressReportCallback(int soFar, int total);
}
