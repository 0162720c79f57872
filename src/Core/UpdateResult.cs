namespace ZalteTro.Core;

/// <summary>
/// What a client update did.
/// </summary>
internal enum UpdateResult
{
    UpToDate,
    Updated,
}
