/*
 * Creates Windows shell shortcut (.lnk) files in a given folder, pointing either at a shell item
 * ID list or at an existing file path. Both CreateLink overloads follow the same steps: create a
 * shell link COM object, point it at the target, clean the link name with GetValidName, make sure
 * the folder exists, delete any same-named .lnk, and save through IPersistFile. Failures inside
 * the try block are logged instead of thrown, and the COM object is released in finally.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using LANDEFEN.CoreApi;
using static LANDEFEN.UI.CustomControls.Win32;

namespace LANDEFEN.UI.UILib.FileDialog
{
	public static class ShortcutHelper
	{
		// Helper class
		private static char[] mInvalidCharacters = { ':', '/', '\"', '*', '>', '<', '|' };

		public static string CreateLink( ShellIDList idList,
			string folderPath )
		{
			if( idList == null )
			{
				throw new System.ArgumentException( "Parameter idList can not be null." );
			}
			// Stays null if an exception occurs before the path is built, so callers then receive
			// null; otherwise the built path is returned even if the save itself failed.
			string destinationPath = null;
			ShellLinkClass shellLink = null;
			IShellLink shellItem = null;
			IPersistFile persistFile = null;
			try
			{
				// IShellLink.SetIDList
				shellLink = new ShellLinkClass();
				// Both variables cast the same COM object to different interfaces, so they share
				// one underlying link object.
				shellItem = shellLink;
				persistFile = shellLink;

				// 设置Pidl
				shellItem.SetIDList( idList.PIDL );

				// 去掉文件名称中无效的字符. 如果以Text方式显示, 却又不能去掉Ext的前提下,
				// 可能发生"aaa.txt.lnk"的情况
				string linkName = GetValidName( ShellIDList.GetShortName( idList ) );

				if( !Directory.Exists( folderPath ) )
				{
					// 创建文件夹. 在Save时, 如果文件夹不存在会导致异常发生
					Directory.CreateDirectory( folderPath );
					// For example, folderPath "C:\Links" and linkName "report.txt" give
					// "C:\Links\report.txt.lnk".
					destinationPath = folderPath + "\\" + linkName + ".lnk";
				}
				else
				{
					// 查看可以创建的文件名
					Directory.GetFiles( folderPath );

					// 创建的lnk名称
					destinationPath = folderPath + "\\" + linkName + ".lnk";

					// 已经存在同名的文件, 则删除之,
					// 不考虑目标文件被打开(disable)的情况
					if( File.Exists( destinationPath ) )
					{
						// Deleting first lets the save replace an existing shortcut; if the delete
						// throws, the catch logs it and nothing is saved.
						File.Delete( destinationPath );
					}
				}
				// 保存IShellLink对象
				persistFile.Save( destinationPath,
					0 );
			}
			catch( Exception err )
			{
				Core.CER.AddCDATA( string.Format( "shell shortcut save failed for {0}, {1},{2}.",
					destinationPath,
					err.GetType().ToString(),
					err.Message ) );
			}
			finally
			{
				if( shellLink != null )
				{
					// Calls ReleaseComObject until the wrapper's reference count reaches zero, so
					// the COM object is freed now rather than at finalization.
					while( System.Runtime.InteropServices.Marshal.ReleaseComObject( shellLink ) > 0 ) { }
				}

				shellItem = null;
				persistFile = null;
			}

			return destinationPath;
		}

		public static string CreateLink( string filename,
			string folderPath )
		{
			// 某些不好文件的文件名存在非法字符，
			// 用代码方式创建的Shortcut无法保存到Recent和Desktop文件夹

			if( !File.Exists( filename ) )
			{
				// Thrown before the try block, so unlike later failures it reaches the caller
				// instead of being logged.
				throw new System.ArgumentException( "Parameter filename is not exist." );
			}

			string destinationPath = null;

			ShellLinkClass shellLink = null;
			IShellLink shellItem = null;
			IPersistFile persistFile = null;

			try
			{
				shellLink = new ShellLinkClass();
				shellItem = shellLink;
				persistFile = shellLink;

				// 设置Path
				shellItem.SetPath( filename );
				// Sets the shortcut's working directory to the folder that holds the target file.
				shellItem.SetWorkingDirectory( Path.GetDirectoryName( filename ) );

				// 去掉文件名称中无效的字符. 如果以Text方式显示, 却又不能去掉Ext的前提下,
				// 可能发生"aaa.txt.lnk"的情况
				string linkName = GetValidName( Path.GetFileName( filename ) );

				if( !Directory.Exists( folderPath ) )
				{
					// 创建文件夹. 在Save时, 如果文件夹不存在会导致异常发生
					Directory.CreateDirectory( folderPath );

					// 创建的lnk名称
					destinationPath = folderPath + "\\" + linkName + ".lnk";
				}
				else
				{
					// 创建的lnk名称
					destinationPath = folderPath + "\\" + linkName + ".lnk";

					// 已经存在同名的文件, 则删除之,
					// 不考虑目标文件被打开(disable)的情况
					if( File.Exists( destinationPath ) )
					{
						File.Delete( destinationPath );
					}
				}

				// 保存IShellLink对象
				persistFile.Save( destinationPath,
					0 );
			}
			catch( Exception err )
			{
				Core.CER.AddCDATA( string.Format( "shell shortcut save failed for {0}, {1},{2}.",
					destinationPath,
					err.GetType().ToString(),
					err.Message ) );
			}
			finally
			{
				if( shellLink != null )
				{
					while( System.Runtime.InteropServices.Marshal.ReleaseComObject( shellLink ) > 0 ) { }
				}

				shellItem = null;
				persistFile = null;
			}

			return destinationPath;
		}

		/// <summary>
		/// 处理文件名
		/// </summary>
		/// <param name="name">文件名称</param>
		/// <returns>不含非法字符的文件名</returns>
		private static string GetValidName( string name )
		{
			StringBuilder builder = new StringBuilder();
			bool Valid;
			// Keeps every character not in mInvalidCharacters, in order; for example, "a:b*c"
			// becomes "abc".
			foreach( char c in name.ToCharArray() )
			{
				Valid = true;
				foreach( char invalid in mInvalidCharacters )
				{
					if( c == invalid )
					{
						Valid = false;
						break;
					}
				}
				if( Valid )
				{
					builder.Append( c );
				}
			}
			return builder.ToString();
		}
	}
}
