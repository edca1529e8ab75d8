/*
 * Shows an event archive in a closable window and keeps it in step with offline data. The
 * constructor binds the page to the DTM UI view model, stores the items and fills each item's
 * translated type text, in that order, since the translation loop reads the stored array. A close
 * command forwards to CloseAction, which the opener supplies. CustomInitialize subscribes the page
 * to DTM-specific events, and every offline data update message in a batch reloads the controls
 * from the cache.
 */
using System;
using SydaRio.DtmManager.Gui.ViewModel;
using SydaRio.DtmManager.Parameter;
using Brasatra.ModbusDevice.Dtm.Shared.EventArchive;
using Brasatra.SharedLib.Dtm;
using Fdt;
using Fdt.Dtm;
using Fdt.Types;
using SydaRio.DtmManager.DtmUiMessages;
using Ds = SydaRio.DtmManager.ParameterExposure.DataSource;
using SydaRio.DtmManager.Globalization;

namespace Brasatra.ModbusDevice.Dtm.Gui.Controls.EventArchive
{
    class EventArchiveWindowViewModel : PageViewModel
    {
        public EventArchiveItem[] EvnetItems { get; set; }
        
        public EventArchiveWindowViewModel(IDtmUiViewModel dtmVM, EventArchiveItem[] evnetItems)
        {
            this.Initialize(dtmVM);
            this.EvnetItems = evnetItems;

            TranslateFlags();
            
            this.CloseCommand = new CommandHandler(Close, true);

        }

        /// <summary>
        /// Looks up a resource token named after each item's EventType member. A Type value with no
        /// matching enum member gives a null name from Enum.GetName.
        /// </summary>
        void TranslateFlags()
        {
            foreach (var i in EvnetItems)
            {
                
                i.TypeTranslated = TranslateToken(new ResourceToken("", Enum.GetName(typeof(EventType), i.Type)));
            }
        }

        protected override void CustomInitialize()
        {
            this.RefreshPageSummaryState();
            GetDtmUiMessaging().DtmSpecificEventOccured += new DtmUiEventOccuredEventHandler(this.HandleDtmSpecificEvent);
        }
 
        /// <summary>
        /// CloseAction must be assigned before the command runs, or this call throws.
        /// </summary>
        void Close()
        {
            this.CloseAction();
        }



        public CommandHandler CloseCommand { get; set; }

        public Action CloseAction { get; set; }

        /// <summary>
        /// Each OfflineDataUpdateMessage in the batch triggers its own cache refresh, so two such
        /// messages refresh twice. All other message types reach only the base handler.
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
