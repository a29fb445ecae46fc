/*
 * Settings popup that loads the stored project settings once from the project session and fills
 * the description field and automatic-run toggle without firing their callbacks. Every change
 * writes the whole settings object back through that same session. Both buttons log a message and
 * clear the cache folder under the root path, and one also refreshes the session first.
 */
using AnimatorExport;
using App.AssetPaths;
using App.Config;
using Localization;
using ElvoLia.Database.Data;
using System.Linq;
using TicketProcessing;
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    public class ElvoLiaSettingsPopupContent : NimbleVisualElement
    {
        protected override string UXML_FILE_PATH => StringTable.SettingsUxmlPath();

        Label _projectDescriptionCharacterCount;
        TextField ProjectDescriptionField => this.Q<TextField>(StringTable.ProjectDescriptionFieldName());
        Toggle AutomaticRunToggle => this.Q<Toggle>(StringTable.AutomaticRunToggleName());
        Button ArchiveAllContextsButton => this.Q<Button>(StringTable.ArchiveAllContextsButtonName());
        Button ClearBackendProjectDescriptionButton => this.Q<Button>(StringTable.ClearBackendProjectDescriptionButtonName());
        private ElvoLiaSettings _elvoLiaSettings;
        IProjectSession _localDaoWrapper;
        internal ElvoLiaSettingsPopupContent(ElvoLiaEditor elvoLiaEditor) : base(elvoLiaEditor)
        {
            _projectDescriptionCharacterCount = this.Q<Label>(StringTable.CharacterCountLabelName());
            _localDaoWrapper = ProjectDatabase.ClearState();
            _elvoLiaSettings = _localDaoWrapper.GetSettings();

            // Count() on the string counts characters; the label is updated again on each
            // description change.
            _projectDescriptionCharacterCount.text = string.Format(StringTable.CharacterCountFormat(), _elvoLiaSettings.ProjectDescription.Count());

            // The callback is registered before the stored value is filled in, so
            // SetValueWithoutNotify is needed to avoid saving on load.
            ProjectDescriptionField.RegisterValueChangedCallback(HandleProjectDescriptionValueChanged);

            ProjectDescriptionField.SetValueWithoutNotify(_elvoLiaSettings.ProjectDescription);
            AutomaticRunToggle.SetValueWithoutNotify(_elvoLiaSettings.AutomaticRun);
            AutomaticRunToggle.RegisterValueChangedCallback(HandleAutomaticRunValueChanged);
            ArchiveAllContextsButton.clicked += HandleArchiveAllContextsClicked;
            ClearBackendProjectDescriptionButton.clicked += HandleClearBackendProjectDescriptionClicked;
        }

        /// <summary>
        /// Each call fetches the session from ProjectDatabase.ClearState anew rather than using the
        /// cached _localDaoWrapper, then refreshes it and calls GetTicketLabel with an empty string
        /// before clearing the cache folder.
        /// </summary>
        private void HandleArchiveAllContextsClicked()
        {
            Logger.LogDetail(StringTable.ArchiveAllContextsLog());
            ((IProjectSession)ProjectDatabase.ClearState()).Refresh();
            ((IProjectSession)ProjectDatabase.ClearState()).GetTicketLabel(string.Empty);
            var assetPathManager = new AssetPathManager(PathProvider.GetRootPath());
            assetPathManager.ClearCacheFolder();
        }

        private void HandleClearBackendProjectDescriptionClicked()
        {
            Logger.LogDetail(StringTable.ClearBackendProjectDescriptionLog());
            var assetPathManager = new AssetPathManager(PathProvider.GetRootPath());
            assetPathManager.ClearCacheFolder();
        }

        private void HandleProjectDescriptionValueChanged(ChangeEvent<string> evt)
        {
            // Every value change saves the full settings object, AutomaticRun included, through
            // the session cached in the constructor.
            _elvoLiaSettings.ProjectDescription = evt.newValue;
            _localDaoWrapper.SetSettings(_elvoLiaSettings);

            _projectDescriptionCharacterCount.text = string.Format(StringTable.CharacterCountFormat(), _elvoLiaSettings.ProjectDescription.Count());
        }

        private void HandleAutomaticRunValueChanged(ChangeEvent<bool> evt)
        {
            _elvoLiaSettings.AutomaticRun = evt.newValue;
            _localDaoWrapper.SetSettings(_elvoLiaSettings);
        }
    }
}
