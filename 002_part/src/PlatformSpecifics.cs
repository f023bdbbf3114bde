using UnityEngine;

public enum AspectRatios { fourByThree, sixteenByTen, sixteenByNine }

/// <summary>
/// Screen facts that layouts tuned per device depend on.
/// </summary>
public class PlatformSpecifics
{
	/// <summary>
	/// The ratio nearest the screen's width over height, so 1024x768 gives fourByThree and
	/// 1280x800 gives sixteenByTen.
	/// </summary>
	public static AspectRatios GetAspectRatio()
	{
		float ratio = (float)Screen.width / (float)Screen.height;
		
		if(Mathf.Abs(ratio - 16f / 9f) < Mathf.Abs(ratio - 16f / 10f))
			return AspectRatios.sixteenByNine;
		
		if(Mathf.Abs(ratio - 16f / 10f) < Mathf.Abs(ratio - 4f / 3f))
			return AspectRatios.sixteenByTen;
		
		return AspectRatios.fourByThree;
	}
}
