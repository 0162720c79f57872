namespace ZalteTro.Core;

/// <summary>
/// One report of a running download or check; Done and Total are bytes.
/// </summary>
internal sealed class UpdateProgress
{
    public string Stage { get; set; } = "";
    public long Done { get; set; }
    /// <summary>
    /// Zero when the size is not known.
    /// </summary>
    public long Total { get; set; }
    public double BytesPerSecond { get; set; }
    public bool Indeterminate { get; set; }
}
