/*
 * Node types for a checkable file tree bound to a UI: PathItem holds name, path and a Selected
 * flag that raises PropertyChanged, and DirectoryItem overrides Selected to push each new value
 * down to every descendant.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RENDANOR.Common
{
	public class PathItem : INotifyPropertyChanged
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string Path { get; set; }

		/// <summary>
		/// Starts true, so a freshly built tree is fully selected.
		/// </summary>
		protected bool selected = true;
		public virtual bool Selected
		{
			get		{ return selected; }
			set {
					selected = value;
					OnPropertyChanged("Selected");
				}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected bool SetProperty<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = null)
		{
			if (Equals(oldValue, newValue))
				return false;
			oldValue = newValue;
			OnPropertyChanged(propertyName);
			return true;
		}

	}

	public class FileItem : PathItem
	{
		public FileItem()
		{
		}
	}

	public class DirectoryItem : PathItem
	{
		public List<PathItem> Items { get; set; }

		public override bool Selected
		{
			get
			{
				return base.Selected;
			}
			set
			{
				// Assigns the field and raises the event on every set, even when the value is
				// unchanged, then recurses through Items.
				selected = value;
				OnPropertyChanged("Selected");

				foreach (var item in Items)
				{
					if (item is DirectoryItem)
						((DirectoryItem)item).Selected = value;
					else
						item.Selected = value;
				}
			}
		}

		public DirectoryItem()
		{
			Items = new List<PathItem>();
		}
	}
}
