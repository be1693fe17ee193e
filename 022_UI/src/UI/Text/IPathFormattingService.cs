/*
 * Contract mapping a TextBlock, a width and a path to a string.
 */
using System.Windows.Controls;

namespace JalvaDor.Windows.Contracts.UI.Text {
	public interface IPathFormattingService {
		string FitPathString(TextBlock textBlock, double width, string path);
	}
}
