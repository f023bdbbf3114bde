// Stand-in for GameCenterBinding, the native Game Center plugin: the sign-in service is not available here.
public class GameCenterBinding
{
	public static bool isGameCenterAvailable()
	{
		return false;
	}
}
