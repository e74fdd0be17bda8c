/*
 * Base for AI actions; holds the nation each action works for.
 */
namespace HexagonGameProject.Data.Code
{
	public class AIAction : GameAction
	{
		protected Nation nation;
		public AIAction(Nation inNation)
		{
			nation = inNation;
		}
	}
}
