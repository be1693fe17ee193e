/*
 * Shows a CORS editing UI for a node and returns a bool; the rule cap is optional and null by
 * default.
 */
namespace JalvaDor.Contracts.Cors
{
	public interface ICorsEditorService
	{
		bool ShowEditorUI(CorsConfiguration cors, string nodeName, int? maxRulesCount = null);
	}
}
