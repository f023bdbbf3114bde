/*
 * Holds a user's ID, name and a server-existence flag. NO_USER_ID marks a guest: IsGuest compares
 * against it, and LevelObject and LevelSelectGUI use the same constant to detect a level with no
 * owner.
 */
using System.Xml.Serialization;
using UnityEngine;

public class UserObject
{
	public const string NO_USER_ID = "0";
	public const string RANDOM_FRIEND_USER_ID = "-1";
	public const string GUEST_STR = "Guest";
	
	string userID;
	string username;
	bool doesExistOnServer = false;
	
	public UserObject(string userID, string username)
	{
		this.userID = userID;
		this.username = username;
	}
	public bool IsGuest()
	{
		return (userID == NO_USER_ID);
	}
	public string UserID
	{
		get { return userID; }
		set { userID = value; }
	}
	public string Username
	{
		get { return username; }
		set { username = value; }
	}
	public bool DoesExistOnServer
	{
		get { return doesExistOnServer; }
		set { doesExistOnServer = value; }
	}	
}
