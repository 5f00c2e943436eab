/// <summary>Options for authentication modes. </summary>
public enum AuthModeOption
{
    /// <summary>
    /// Explicit values, so reordering members does not change the stored numbers.
    /// </summary>
    Auth = 0,

    AuthOnce = 1,

    AuthOnceWss = 2
}
