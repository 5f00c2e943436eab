/// <summary>
/// Three log verbosity levels, ordered from errors only up to full output.
/// </summary>
public enum PhotonLogLevel
{
    ErrorsOnly = 0,

    Informational = 1,

    Full = 2,
}
