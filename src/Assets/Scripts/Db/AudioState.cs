/// <summary>
/// Two-value audio switch, with turnOff as the default 0 and turnOn as 1.
/// </summary>
public enum AudioState
{
    turnOff,
    turnOn,
}
