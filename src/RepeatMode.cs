/// <summary>
/// Repeat setting whose explicit values 0, 1 and 2 fix each member's number.
/// </summary>
public enum RepeatMode
{
    Off = 0,
    One = 1,
    All = 2
}
