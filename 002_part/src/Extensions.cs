/*
 * Adds a CopyTo extension that copies a directory tree: files in the source replace same-named
 * files in the target, then each subdirectory is created under the target and copied recursively.
 */
using System;
using System.Collections.Generic;

public static class Extensions
{
	public static void CopyTo(this System.IO.DirectoryInfo source, System.IO.DirectoryInfo target)
	{
		if (!System.IO.Directory.Exists(target.FullName))
		{
			System.IO.Directory.CreateDirectory(target.FullName);
		}
		
		foreach (System.IO.FileInfo fi in source.GetFiles())
		{
			fi.CopyTo(System.IO.Path.Combine(target.ToString(), fi.Name), true);
		}
		
		foreach (System.IO.DirectoryInfo diSourceSubDir in source.GetDirectories())
		{
			System.IO.DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
			diSourceSubDir.CopyTo(nextTargetSubDir);
		}
	}
}
