/*
 * Describes one tutorial step and reports its completion to the owning TutorialHelper.
 */
using System;
using HexagonGameProject.Data.Code.Model.Tutorial;

namespace HexagonGameProject.Data.Code.Model
{
    public class TutorialStep
    {
        public String Description { get; set; }
        public TutorialDataSource DataSource { get; set; }
        public String DataSourceInfo { get; set; }
        private TutorialHelper _parentHelper;

        /// <summary>
        /// Call this only after DataSource is set. A NewTutorialStarted step finishes at once and
        /// moves to the helper's finished list, while a BuildingBuild step waits on the host
        /// nation's build event.
        /// </summary>
        public TutorialStep Initialize(TutorialHelper inParentHelper)
        {
            _parentHelper = inParentHelper;
            // A flags value that combines both members matches neither case, so that step neither
            // finishes nor subscribes.
            switch (DataSource)
            {
                case TutorialDataSource.NewTutorialStarted:
                    _parentHelper.StepFinished(this);
                    break;
                case TutorialDataSource.BuildingBuild:
		    // The handler is unsubscribed in BuildingBuild once the step is finished.
		    inParentHelper.Map.GetHostNation().Events.BuildBuildingEvent += BuildingBuild;
                    break;
            }

            return this;
        }

        public void BuildingBuild(Building inBuilding)
        {
            // The match is exact and case-sensitive, and any other building leaves the step open
            // and subscribed.
            if (inBuilding.Name == DataSourceInfo)
            {
                _parentHelper.Map.GetHostNation().Events.BuildBuildingEvent -= BuildingBuild;
                _parentHelper.StepFinished(this);
            }
        }

        /// <summary>
        /// Returns a copy of the three data properties without the helper link, so the copy reacts
        /// to nothing until it is initialized.
        /// </summary>
        public TutorialStep GetSaveState()
        {
            return new TutorialStep()
            {
                Description = Description,
                DataSource = DataSource,
                DataSourceInfo = DataSourceInfo
            };
        }
    }
}
