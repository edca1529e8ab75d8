/*
 * Shows measurement archive records in a closable window and refreshes them when offline data
 * changes. It follows the event archive window model, but stores the records as given, with no
 * translation step. The close command calls CloseAction, which the window's opener must set before
 * the command fires. CustomInitialize refreshes the summary and subscribes to DTM-specific events,
 * and each offline data update message reloads controls from the cache.
 */
using System;
using Brasatra.ModbusDevice.Dtm.Shared.MeasureArchive;
using Brasatra.SharedLib.Dtm;
using SydaRio.DtmManager.Gui.ViewModel;
using Ds = SydaRio.DtmManager.ParameterExposure.DataSource;
using Fdt;
using Fdt.Dtm;
using Fdt.Types;
using SydaRio.DtmManager.DtmUiMessages;

namespace Brasatra.ModbusDevice.Dtm.Gui.Controls.EventArchive
{
    class MeasurementArchiveWindowViewModel : PageViewModel
    {
        public MeasurementDataObject[] EvnetItems { get; set; }


        public MeasurementArchiveWindowViewModel(IDtmUiViewModel dtmVM, MeasurementDataObject[] evnetItems)
        {
            this.Initialize(dtmVM);
            this.EvnetItems = evnetItems;

            this.CloseCommand = new CommandHandler(Close, true);
        }


        protected override void CustomInitialize()
        {
            this.RefreshPageSummaryState();
            GetDtmUiMessaging().DtmSpecificEventOccured += new DtmUiEventOccuredEventHandler(this.HandleDtmSpecificEvent);
        }

        void Close()
        {
            this.CloseAction();
        }



        public CommandHandler CloseCommand { get; set; }

        public Action CloseAction { get; set; }

        /// <summary>
        /// The base handler runs first, and then the page refreshes from the cache once per
        /// OfflineDataUpdateMessage.
        /// </summary>
        protected override void HandleDtmSpecificEvent(FdtList<DtmEventMessage> eventMessages)
        {
            base.HandleDtmSpecificEvent(eventMessages);

            foreach (var eventMessage in eventMessages)
            {
                var updateEM = eventMessage as OfflineDataUpdateMessage;
                if (updateEM != null)
                {
                    RefreshControlData(Ds.Cache);
                }
            }
        }

    }

}
