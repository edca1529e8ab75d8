using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.SharedLib.Dtm.Gui.Controls
{
    /// <summary>
    /// The alarms seen since the user interface opened, newest first, with their names translated.
    /// </summary>
    public class AlarmListViewerViewModel : ViewModelElement
    {
        #region Fields

        private readonly Dispatcher _uiDispatcher;
        private readonly IResourceProvider _resourceProvider;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the list; alarms are added on <paramref name="uiDispatcher"/> (the caller's
        /// thread when null) and translated with <paramref name="resourceProvider"/>.
        /// </summary>
        public AlarmListViewerViewModel(DtmUiViewModel owner, Dispatcher uiDispatcher, IResourceProvider resourceProvider)
        {
            _uiDispatcher = uiDispatcher;
            _resourceProvider = resourceProvider;
        }

        #endregion

        #region Properties

        public ObservableCollection<Alarm> LastAlarms { get; } = new ObservableCollection<Alarm>();

        #endregion

        #region Public methods

        /// <summary>
        /// Adds <paramref name="alarms"/> at the top of the list.
        /// </summary>
        public void AddAlarm(List<Alarm> alarms)
        {
            Action add = () =>
            {
                foreach (var alarm in alarms)
                {
                    alarm.AlarmText = _resourceProvider?.TranslateToken(alarm.AlarmToken) ?? alarm.AlarmToken?.Token;
                    LastAlarms.Insert(0, alarm);
                }
            };
            if (_uiDispatcher != null)
            {
                _uiDispatcher.Invoke(add);
            }
            else
            {
                add();
            }
        }

        #endregion
    }
}
