/// <summary>
/// Tick constants: the Unix epoch in DateTime ticks, and ticks per second.
/// </summary>
public static class ConstantValue
{
    public const long UNIX_EPOCH_BIAS = 621355968000000000L;
    public const long TICKS_PER_SECOND = 10000000L;
}
