using ObtaNo.IO;

/// <summary>
/// Carries no data; it only keeps the legacy int on the wire.
/// </summary>
public class BMShake : BMExternalisable {
	public BMShake()
	{
	}
	
	public void WriteExternal(BMStream output)
	{
		output.WriteInt(0); // No params anymore. Should always be 0 for legacy support.
	}
	
	/// <summary>
	/// Consumes the legacy int so later reads in the stream stay aligned.
	/// </summary>
	public void ReadExternal(BMStream input)
	{
		input.ReadInt();
	}
	
	public override string ToString ()
	{
		return "BMSHake";
	}
}
