/*
 * Names the standard main menu parts with string identifiers: root, file, edit, view, help.
 */
namespace JalvaDor.Contracts.Shell.Menu
{
	public class StandardMainMenuPartIDs
	{
		static public string Root		= "Root";
		static public string File		= "File";
		static public string Edit		= "Edit";
		static public string View		= "View";
		static public string Help		= "Help";
	}
}
