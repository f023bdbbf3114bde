/*
 * Holds one slice of a larger byte set, tagged by set id, start offset, chunk size and total size.
 * WriteExternal writes these to a BMStream in a fixed order: the id as UTF, then the three ints,
 * then the raw bytes.
 */
using System;
using ObtaNo.IO;
using ObtaNo.Util.Logging;

public class BMByteChunk : BMExternalisable
{
	String setId;
	byte[] bytes;
	int startByte, chunkSize, totalSize;
	
	public BMByteChunk()
	{
	}
	
	public BMByteChunk(String setId, int startByte, int chunkSize, int totalBytes, byte[] bytes)
		: this() //call default constructor
	{
		this.setId = setId;
       	this.bytes = bytes;
		this.startByte = startByte;
		this.totalSize = totalBytes;
		this.chunkSize = chunkSize;
	}
	
	public void WriteExternal(BMStream output)
	{
		output.WriteUTF(setId);
		output.WriteInt(startByte);
		output.WriteInt(chunkSize);
		output.WriteInt(totalSize);
		output.WriteBytes(bytes);
	}
	
	public void ReadExternal(BMStream input) 
	{
		
	}
	
	public override String ToString()
	{
		return "ByteChunk: " + setId + " " + startByte + " " + chunkSize + " " + totalSize;
	}
}
