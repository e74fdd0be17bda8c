/*
 * Save record holding the pending and the finished tutorial steps.
 */
using HexagonGameProject.Data.Code.Model;
using System.Collections.Generic;

namespace HexagonGameProject
{
    public class TutorialSaveState
    {
        public List<TutorialStep> TutorialSteps;
        public List<TutorialStep> FinishedTutorialSteps;
    }
}
