// Stand-in for ABB's FlexPendant SDK, which no registry serves: its forms (ABB.Robotics.Tps.Windows.Forms) and its
// resource manager, with the members the PickMaster views call, built on System.Windows.Forms to open them on a desktop.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace ABB.Robotics.Tps.Windows.Forms
{
	/// <summary>
	/// A view of the pendant: a window as large as the pendant's 640x390 view area
	/// </summary>
	public class TpsForm : Form
	{
		public TpsForm()
		{
			ClientSize = new Size(640, 390);
		}

		/// <summary>
		/// The size of the view area, which a view lays its controls out on
		/// </summary>
		public new Size Size
		{
			get { return ClientSize; }
			set { ClientSize = value; }
		}

		public void CloseMe()
		{
			Close();
		}

		/// <summary>
		/// Shows this view over its parent view
		/// </summary>
		public void ShowMe(TpsForm parent)
		{
			StartPosition = FormStartPosition.Manual;
			Location = parent.Location;
			Show(parent);
		}
	}

	public enum SortOrder
	{
		None
	}

	public class ListView : System.Windows.Forms.ListView
	{
		public ListView()
		{
			FullRowSelect = true;
		}

		public int BorderSize { get; set; }
		public int ItemHeigth { get; set; }
		public bool SelectionEnabledOverScrollbuttons { get; set; }
		public bool ShowNumberOfItems { get; set; }
		public bool ShowSelection { get; set; }
		public ImageList SubItemsImageList { get; set; }
		public bool Zoomable { get; set; }
		public new SortOrder Sorting { get; set; }

		/// <summary>
		/// Index of the selected item, -1 for none
		/// </summary>
		public int SelectedIndex
		{
			get { return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1; }
			set
			{
				SelectedIndices.Clear();
				if (value >= 0)
					SelectedIndices.Add(value);
			}
		}
	}

	public class ColumnHeader : System.Windows.Forms.ColumnHeader
	{
		public IComparer HeaderSorter { get; set; }
	}

	public class ListViewItem : System.Windows.Forms.ListViewItem
	{
		public ListViewItem(string text) : base(text)
		{
		}
	}

	/// <summary>
	/// The bar at the bottom of a view, showing its menu items as buttons
	/// </summary>
	public class CommandBar : FlowLayoutPanel
	{
		public ControlCollection MenuItems
		{
			get { return Controls; }
		}
	}

	public class MenuItem : Button
	{
		public MenuItem()
		{
			Height = 37;
		}

		public bool DockToRight { get; set; }
		public int Index { get; set; }
		public bool Checked { get; set; }
		public bool Pressed { get; set; }
		public Image ImageSelected { get; set; }
	}

	public class TextBox : System.Windows.Forms.TextBox
	{
		public bool CaretVisible { get; set; }
		public bool SelectionVisible { get; set; }
	}

	/// <summary>
	/// The pendant's fonts by name: "Font" and the size in pixels, "b" at the end for bold
	/// </summary>
	public class DesignerFont
	{
		public DesignerFont(string name)
		{
			Font = new Font(FontFamily.GenericSansSerif, int.Parse(name.Substring(4, 2)),
				name.EndsWith("b") ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
		}

		public Font Font { get; private set; }
	}

	public static class GTPUMessageBox
	{
		public static void Show(Control owner, EventHandler callback, string text, string caption,
			MessageBoxIcon icon, MessageBoxButtons buttons)
		{
			// The callback is never called in this stub, unlike the pendant's message box, which
			// calls it when the box closes.
			MessageBox.Show(owner, text, caption, buttons, icon);
		}
	}
}

namespace ABB.Robotics.Tps.Resources
{
	using System.Reflection;
	using System.Resources;

	/// <summary>
	/// The strings and images of an assembly: strings from its resource baseName, images from its resources of their file name
	/// </summary>
	public class TpsResourceManager
	{
		ResourceManager _strings;
		Assembly _assembly;

		public TpsResourceManager(string baseName, Assembly assembly)
		{
			_strings = new ResourceManager(baseName, assembly);
			_assembly = assembly;
		}

		public string GetString(string name)
		{
			return _strings.GetString(name);
		}

		public Image GetImage(string name)
		{
			return new Bitmap(_assembly.GetManifestResourceStream(name));
		}
	}
}
