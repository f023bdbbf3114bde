/// <summary>
/// All matches every platform in platform lists (tutorial steps, snuggle changes).
/// </summary>
public enum Platform
{
	iPhone,
	iPhoneRetina,
	iPad,
	Standalone,
	WebPlayer,
	All
}
