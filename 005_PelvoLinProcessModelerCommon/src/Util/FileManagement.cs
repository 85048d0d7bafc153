/*
 * Builds paths for temporary files, each in a new GUID-named folder under the system temp path. It
 * keeps a static list of paths that RemoveAllFiles later deletes together with their folders. It
 * also strips invalid file-name characters and tests whether a file can be opened exclusively.
 */
using System;
using System.Collections;
using System.IO;

namespace PelvoLin.ProcessModeler.Common.Util
{
	public sealed class FileManagement
	{
		private FileManagement()
		{
		}

		private static ArrayList filesToDelete = new ArrayList();

		public static void AddFileToRemove(string filename)
		{
			if (filename != null && filename.Length > 0 && !filesToDelete.Contains(filename))
			{
				filesToDelete.Add(filename);
			}
		}

		public static string GetTemporaryFile(string filenameOrPath, bool addFileToRemove)
		{
			string                     tmpPath;
			string                     newFilename;

			tmpPath = System.Guid.NewGuid().ToString();
			// For "C:\data\model.xml" this gives temp path + GUID + "\model.xml"; only the folder
			// is created, not the file.
			newFilename = Path.GetTempPath()+tmpPath+"\\"+Path.GetFileName(filenameOrPath);
			Directory.CreateDirectory(Path.GetTempPath()+tmpPath);

			if (addFileToRemove)
			{
				AddFileToRemove(newFilename);
			}

			return newFilename;
		}

		public static void RemoveAllFiles()
		{
			ArrayList                   filesRemoved = new ArrayList();
			string                      dirname;
			
			foreach(string filename in filesToDelete)
			{
				try
				{
					File.Delete(filename);
					filesRemoved.Add(filename);
					// The folder is deleted only below the temp path, never the temp path itself;
					// a non-empty folder makes Delete throw, but the file is already counted as
					// removed.
					dirname = filename.Substring(0, filename.LastIndexOf(@"\"));
					if (dirname.StartsWith(Path.GetTempPath()) &&
						dirname != Path.GetTempPath() && 
						dirname != Path.GetTempPath().TrimEnd(@"\".ToCharArray()))
					{
						Directory.Delete(dirname);
					}
				}
				catch
				{
					/*Ignore all the exceptions to continue with the remove of all the files*/
				}
			}

			// Removal waits until after the loop because the list cannot change while it is
			// enumerated; failed files stay for a later call.
			foreach(string filename in filesRemoved)
			{
				if (filesToDelete.Contains(filename))
				{
					filesToDelete.Remove(filename);
				}
			}

		}

		public static string MakeValidFileName(string fileName)
		{
			foreach(char invalidFile in Path.GetInvalidFileNameChars())
			{
				fileName = fileName.Replace(invalidFile.ToString(), string.Empty);
			}
			return fileName;
		}

		public static bool IsFileInUse(string filename)
		{
			try
			{
				FileStream fs = File.Open(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
				fs.Close();
				return false;
			}
			catch(IOException)
			{
				return true;
			}
		}
	}
}
