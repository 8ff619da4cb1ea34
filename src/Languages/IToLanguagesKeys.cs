/*
 * Declares a COM-visible interface of read-only string properties that name editor text styles: a
 * default style, four VBS styles and three DIAdem styles.
 */
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Printing;

using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.Python.Implementation;
using ActiproSoftware.Windows.Media;

namespace TabbedSyntaxEditor.Languages
{
	/// <summary>
	/// Dual lets COM clients bind late through IDispatch or early through the vtable, so the member
	/// order here is part of the binary contract.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IToLanguagesKeys
	{
		string DefaultStyle { get; }
		string VBSKeywordStyle { get; }
		string VBSCommentStyle { get; }
		string VBSStringStyle { get; }
		string VBSNumberStyle { get; }
		string DIAdemCommandsStyle { get; }
		string DIAdemVariablesStyle { get; }
		string DIAdemObjectsStyle { get; }
	} // IToLanguagesKeys
}
