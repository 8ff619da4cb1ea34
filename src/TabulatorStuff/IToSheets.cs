/*
 * COM-visible dual interface for the sheet collection, covering count, active sheet, tab
 * visibility, a write-only PythonPath, adding, removing and index-based lookup.
 */
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TabbedSyntaxEditor.TabulatorStuff
{
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IToSheets
	{
		int Count { get; }
		IToSheet ActiveSheet { get; }
		bool TabsVisible { get; set; }
		string PythonPath { set; }

		IToSheet Add();
		IToSheet Addx();
		void Remove(int nIndex);
		void RemoveAll();

		IToSheet Item(int nIndex);
		IToSheet ActivateSheet(int nIndex);
	} // IToSheets

	/// <summary>
	/// The Post delegates take the affected tab index, while the Pre delegates return a bool.
	/// </summary>
	public delegate void PostAddTabHandler(int indx);
	public delegate void PostRemoveTabHandler(int indx);
	public delegate bool PreAddTabHandler();
	public delegate bool PreRemoveTabHandler(int indx);
}
