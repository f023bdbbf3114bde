/// <summary>
/// Carries the level a request is about, so the completion handler knows which level to update.
/// </summary>
public class HTMLLoaderWithLevelObject : HTMLLoader
{
	public LevelObject levelObj;
}
