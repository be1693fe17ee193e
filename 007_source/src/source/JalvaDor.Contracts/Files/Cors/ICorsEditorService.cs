/*
 * Shows an editor for a CORS configuration, optionally capping the rule count.
 */
namespace JalvaDor.Contracts.Files.Cors
{
	public interface ICorsEditorService
	{
		bool ShowEditorUI(CorsConfiguration cors, string nodeName, int? maxRulesCount = null);
	}
}
