/*
 * Top-level AI for one nation that runs a tear-down action and a build action on every call.
 */
namespace HexagonGameProject.Data.Code
{
	public class NationAI : AIAction
	{
		private GameMapInformation _map;
		private GameAction _buildAction;
		private GameAction _tearDownAction;
		private GameAction _warAction;

		public NationAI(Nation inNation, GameMapInformation inMap) : base(inNation)
		{
			_map = inMap;

			// Odd nation ids use the first pressure table and even ids the second.
			if (inNation.NationId % 2 == 1)
			{
				_buildAction = new BuildAIAction_PressureList(nation, _map);
			}
			else
			{
				_buildAction = new BuildAIAction_PressureList_2(nation, _map);
			}

			_tearDownAction = new TearDownBuildingAI(nation, _map);
		}

		public override GameAction Process(float inDelta)
		{
			// Each field takes the returned action, so a chained wait runs first and control comes
			// back to the AI later.
			_tearDownAction = _tearDownAction.Process(inDelta);
			_buildAction = _buildAction.Process(inDelta);
			return this;
		}
	}
}
