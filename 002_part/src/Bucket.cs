using System.Collections.Generic;

public class Bucket
{
    public string name;
    public bool locked = true;
    /// <summary>
    /// When false, the bucket is left out of the starred list.
    /// </summary>
    public bool drawInLevelList = true; //whether the bucket appears in the "starred" list or not
    public List<LevelObject> levelObjects;
    /// <summary>
    /// Points needed before locked is cleared.
    /// </summary>
    public int pointsToUnlock;
}
