using System.Collections.Generic;
using System.Linq;
using HexagonGameProject.Data.Code.Helper;
using System;

namespace HexagonGameProject.Data.Code.Model.Tutorial
{
    /// <summary>
    /// Helper class to set up, track and manage the tutorial
    /// </summary>
    public class TutorialHelper
    {
        /// <summary>
        /// Open steps; steps move from here to the finished list in StepFinished.
        /// </summary>
        private List<TutorialStep> _tutorialSteps;
        private List<TutorialStep> _finishedTutorialSteps;
        public event System.Action TutorialChanged;

        /// <summary>
        /// C'tor, initializes the tutorial steps lists
        /// </summary>
        public TutorialHelper()
        {
            _tutorialSteps = new List<TutorialStep>();
            _finishedTutorialSteps = new List<TutorialStep>();
        }

        public GameMapInformation Map;

        /// <summary>
        /// Sets up a new tutorial step. Used mainly for manage the tutorial in code
        /// </summary>
        /// <param name="inDescription">Text displayed in the tutorial interface</param>
        /// <param name="inDataSourceInfo">More details on the data source, for example the building name in case of a building build</param>
        /// <param name="inDataSource">See <see cref="TutorialDataSource"</see> for possible data sources</param>
        public void AddTutorialStep(String inDescription, String inDataSourceInfo = "",
            TutorialDataSource inDataSource = TutorialDataSource.BuildingBuild)
        {
            var tmpStep = new TutorialStep()
            {
                Description = inDescription,
                DataSource = inDataSource,
                DataSourceInfo = inDataSourceInfo
            };
            _tutorialSteps.Add(tmpStep);
            // Initialize runs after Add, so a step that finishes at once can be removed from the
            // list.
            tmpStep.Initialize(this);
        }

        /// <summary>
        /// Returns the amount of open tutorial steps
        /// </summary>
        /// <returns></returns>
        public int CurrentOpenSteps()
        {
            return _tutorialSteps.Count;
        }

        /// <summary>
        /// Marks a step done and notifies listeners through TutorialChanged.
        /// </summary>
        internal void StepFinished(TutorialStep inFinishedStep)
        {
            _finishedTutorialSteps.Add(inFinishedStep);
            _tutorialSteps.Remove(inFinishedStep);
            TutorialChanged?.Invoke();
        }

        /// <summary>
        /// Inits the tutorial from a default map
        /// </summary>
        public void SetDefaultTutorial()
        {
            // Needs Map to be set first; without an asset library the tutorial stays unchanged.
            if (this.Map.AssetLibrary != null)
            {
                SetSaveState(SavegameHelper.LoadTypeFromSaveState<TutorialSaveState>(Settings.Get()
                    .GetLanguageText("Tutorial_XmlConfig", this.Map.AssetLibrary)));
            }
        }

        /// <summary>
        /// Current tutorial steps to display in the interface
        /// </summary>
        /// <returns></returns>
        public List<TutorialStep> GetDisplayedSteps()
        {
            // Only finished steps are returned, so the interface shows the steps reached so far.
            return _finishedTutorialSteps;
        }

        public TutorialSaveState GetSaveState()
        {
            return new TutorialSaveState()
            {
                TutorialSteps = _tutorialSteps.Select(inItem => inItem.GetSaveState()).ToList(),
                FinishedTutorialSteps = _finishedTutorialSteps.Select(inItem => inItem.GetSaveState()).ToList()
            };
        }

        /// <summary>
        /// A null state leaves the current steps in place.
        /// </summary>
        public void SetSaveState(TutorialSaveState inSaveState)
        {
            if (inSaveState == null)
                return;
            _tutorialSteps = inSaveState.TutorialSteps;
            _finishedTutorialSteps = inSaveState.FinishedTutorialSteps;
            // Runs backwards because Initialize can remove a step from _tutorialSteps while the
            // loop is going.
            for (int i = _tutorialSteps.Count - 1; i >= 0; i--)
            {
                _tutorialSteps[i].Initialize(this);
            }
        }
    }
}
