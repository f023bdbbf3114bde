/// <summary>
/// MainMenu names this namespace in a using directive; no type of the game lives in it.
/// </summary>
namespace ObtaNo_Support.ObtaNoNM.Demos.Scripts
{
}
