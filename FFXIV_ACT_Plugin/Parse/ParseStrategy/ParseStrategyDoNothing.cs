/*
 * Strategy for message types that are accepted without any effect on state.
 */
namespace FFXIV_ACT_Plugin.Parse.ParseStrategy
{
    public class ParseStrategyDoNothing : IParseStrategy
    {
        public void Parse(EnvironmentState state, System.DateTime timestamp, string[] data)
        {
        }
    }
}
