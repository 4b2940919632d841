/// <summary>
/// Distinguishes the build kinds the program can run as.
/// </summary>
public enum VersionTypes
{
    Debug, // 0

    Release, // 1

    Install, // 2
}
