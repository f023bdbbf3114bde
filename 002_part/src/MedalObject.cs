/*
 * Holds one medal's threshold pair, cargo and time, tagged with a TypeID numbered like MedalIDs.
 * TypeID is fixed once constructed, and Clone returns a separate copy, so LevelObject.Clone does
 * not share medals with its source.
 */
using System.Xml.Serialization;
using UnityEngine;

public class MedalObject
{
	public enum MedalIDs{Bronze = 0, Silver = 1, Gold = 2, Visa = 3, Smuggler = 4}
	
	int typeID;
	int cargo;
	int time;

	public MedalObject(int typeID, int cargo, int time)
	{
		this.typeID = typeID;
		this.cargo = cargo;
		this.time = time;
	}
	public int TypeID
	{
		get { return typeID; }
	}
	public int Cargo
	{
		get { return cargo; }
		set { cargo = value; }
	}
	public int Time
	{
		get { return time; }
		set { time = value; }
	}
	//just for displaying stuff in the game
	public override string ToString()
	{
		return "typeID:" + typeID + ", cargo:" + cargo + ", time:" + time;
	}
	public MedalObject Clone()
	{
		return new MedalObject(typeID, cargo, time);
	}
}
