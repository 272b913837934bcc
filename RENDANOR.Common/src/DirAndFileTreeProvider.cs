/*
 * Builds a PathItem tree of a folder by recursion: each level lists its subdirectories first, each
 * carrying its own subtree, then its files; an exception from listing any folder aborts the whole
 * call.
 */
using System.Collections.Generic;
using System.IO;

namespace RENDANOR.Common
{
	public static class DirAndFileTreeProvider
	{
		public static List<PathItem> GetItems(string root)
		{
			var items = new List<PathItem>();
			var rootDir = new DirectoryInfo(root);

			foreach (var subDir in rootDir.GetDirectories())
			{
				var dirItem = new DirectoryItem()
				{
					Name = subDir.Name,
					Path = subDir.FullName,
					Items = GetItems(subDir.FullName)
				};
				items.Add(dirItem);
			}

			foreach (var file in rootDir.GetFiles())
			{
				var fileItem = new FileItem()
				{
					Name = file.Name,
					Path = file.FullName
				};
				items.Add(fileItem);
			}
			return items;
		}
	}
}
