/*
 * Groups five scene-name strings as static fields, such as MainMenu and GameLevel.
 */
using UnityEngine;

public class LevelNames
{
	public static string mainMenu = "MainMenu";
	public static string game = "GameLevel";
	public static string levelEditor = "LevelEditorScene";
	public static string levelEditorMenu = "LevelEditorMenu";
	public static string obtaNoController = "ObtaNoController";
}
