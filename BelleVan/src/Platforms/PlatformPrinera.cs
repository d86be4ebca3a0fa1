using System;
using System.Collections.Generic;
using System.Linq;
using BelleVan.Dependency;
using Java.Util;
using Java.Util.Zip;

using System.IO;
using Android.Content;
using Java.IO;
using Android.Provider;

namespace BelleVan.Platforms
{
	// Class for implementation of PRINERA platform specific methods.
	internal class PlatformPrinera : IBasePlatformPrinera
	{
		/// <summary>
		/// Entry point for getting logs files on PRINERA-Platform 
		/// </summary>
		/// <returns>Array of logs file (path)</returns>
		public string[] GetLogsFile()
		{
			// The live log file is listed first, even if it does not exist yet.
			List<string> listTmp = new List<string>() { "/data/data/ru.melrera.DrameTo/logs/tklstlogs.csv" };
			// ListFiles returns null when the archives directory is missing or unreadable, so the
			// null check keeps the live log path as the only entry.
			Java.IO.File[]? f = new Java.IO.File("/data/data/ru.melrera.DrameTo/logs/archives").ListFiles();
			if (f !=null)
			{
				for (int i = 0; i < f.Length; i++)
				{
					listTmp.Add(f[i].AbsolutePath);
				}
			};
			return listTmp.ToArray();
		}
	}
}
