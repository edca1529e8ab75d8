using System;
using System.Collections.ObjectModel;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui.ViewModel;

namespace Brasatra.SharedLib.Dtm.Gui.Controls
{
    /// <summary>
    /// The parameter change log of the user interface, one row per change, with the parameter
    /// names and error texts translated.
    /// </summary>
    public class ParameterChangesControlViewModel : ViewModelElement
    {
        #region Nested Types

        /// <summary>
        /// A shown row of the log.
        /// </summary>
        public class ParameterChangeItem
        {
            public DateTime Time { get; set; }

            public string Parameter { get; set; }

            public string OldValue { get; set; }

            public string NewValue { get; set; }

            public string ErrorInfo { get; set; }
        }

        #endregion

        #region Fields

        private readonly IResourceProvider _resourceProvider;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the log; texts are translated with <paramref name="resourceProvider"/>.
        /// </summary>
        public ParameterChangesControlViewModel(DtmUiViewModel owner, IResourceProvider resourceProvider)
        {
            _resourceProvider = resourceProvider;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The rows, in the order the DTM logged them; its count is the number of records the
        /// user interface has.
        /// </summary>
        public ObservableCollection<ParameterChangeItem> LogCollection { get; } = new ObservableCollection<ParameterChangeItem>();

        #endregion

        #region Public methods

        /// <summary>
        /// Adds a record of the DTM's change log.
        /// </summary>
        public void AddParameterLog(ParamChangeLogModel record)
        {
            LogCollection.Add(new ParameterChangeItem
            {
                Time = record.Time,
                Parameter = Translate(record.ParamIdToken),
                OldValue = record.OldValue,
                NewValue = record.NewValue,
                ErrorInfo = string.IsNullOrEmpty(record.ErrorInfoToken) ? record.ErrorInfo : Translate(record.ErrorInfoToken)
            });
        }

        #endregion

        #region Private methods

        private string Translate(string token)
        {
            return _resourceProvider?.TranslateToken(new ResourceToken(string.Empty, token)) ?? token;
        }

        #endregion
    }
}
