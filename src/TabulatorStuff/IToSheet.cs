/*
 * COM-visible dual interface for one tab sheet, exposing a settable caption, a read-only index,
 * its IToDocument and an Activate method.
 */
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using TabbedSyntaxEditor.Editor;

namespace TabbedSyntaxEditor.TabulatorStuff
{
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IToSheet
	{
		string Caption { get; set; }
		int Index { get; }
		IToDocument Document { get; }
		void Activate();
	} // IToSheet
}
