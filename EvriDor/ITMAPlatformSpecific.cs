/*
 * Platform hooks for database and cache paths, writing and checking files, the API implementation,
 * app version and build strings, and copying to the clipboard.
 */
using System;
using System.IO;

namespace EvriDor
{
	public interface ITMAPlatformSpecific
	{
		string GetDbPath(String filename);
		
		MIVATIXApi GetApiImplementation();
		
		string GetCachePath(string cachename, string fname);
		StreamWriter FileOpenForWriting(string fname);
        bool FileExists(string fname);

        string GetAppVersion();
        string GetAppBuild();

        void CopyToClipboard(string value);
	}
}
