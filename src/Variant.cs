/// <summary>
/// Two values: sd at 0, which is the default, and hd at 1.
/// </summary>
public enum Variant
{
    sd, hd
}
