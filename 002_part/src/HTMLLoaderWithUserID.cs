/// <summary>
/// Carries the user a level list was requested for, so the reply is parsed for that user.
/// </summary>
public class HTMLLoaderWithUserID : HTMLLoader
{
	public string userID;
}
