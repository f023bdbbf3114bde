/*
 * Reads a whole file into a byte array.
 */
using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

namespace ObtaNo.Util
{
	class FileUtil
	{
		/// <summary>
		/// Returns null after logging through Unity's Debug.Log if opening or reading fails.
		/// </summary>
		public static byte[] FileToBytes(string filename)
		{
			byte[] data = null;
			try {
				using (FileStream fs = new FileStream(filename,FileMode.Open,FileAccess.Read))
				using (BinaryReader r = new BinaryReader(fs)) {
			        // The size comes from FileInfo, and ReadBytes stops early if the stream ends
			        // sooner.
			        FileInfo fi = new FileInfo(filename);
			        long numBytes = fi.Length;
			        data = r.ReadBytes((int)numBytes);
				}
			} catch(System.Exception e) {
				Debug.Log("failed to get bytes: " + e);
			}
	        return data;
		}
	}
}
