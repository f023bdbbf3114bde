/*
 * Holds fixed name strings as public static fields, including one used to mark objects the level
 * editor should not select; they are assignable at runtime.
 */
using UnityEngine;

public class Tags {
  public static string groundTag = "ground";
  public static string decorationTag = "decoration";
  public static string obstacleTag = "obstacle";
  public static string specialTag = "special";
  public static string babyMarkerTag = "babyMarker";
  public static string frontTag = "front";
  public static string crustTag = "crust";
  public static string ceilingTag = "ceiling";
  public static string levelEditorNoSelect = "noSelect";
  public static string obstacleNoScaleTag = "obstacleNoScale";
}
