using System;
using System.Globalization;
using Brasatra.HartDevice.Dtm.Shared.DtmUiMessage;
using Fdt;
using Fdt.Dtm;

namespace Brasatra.HartDevice.Dtm.Gui.OnlineUi.Pages
{
    /// <summary>
    /// Device status page: the device's recognition and its CPU revisions
    /// (InitDiagnosticDeviceRequest), asked for each time the page loads. The device-specific
    /// status bits (command 48) reach the alarm list.
    /// </summary>
    public class DeviceSpecStatusViewModel : HartPageViewModel
    {
        private string _initStatus;
        private string _cpuRevision;

        /// <summary>
        /// The DTM's text on the device, or the loading notice.
        /// </summary>
        public string InitStatus
        {
            get { return _initStatus; }
            set { SetProperty(ref _initStatus, value); }
        }

        /// <summary>
        /// The CPU software and hardware revisions, as "software / hardware".
        /// </summary>
        public string CpuRevision
        {
            get { return _cpuRevision; }
            set { SetProperty(ref _cpuRevision, value); }
        }

        public override void PageControlLoaded()
        {
            base.PageControlLoaded();
            InitStatus = "Loading revision from device ...";
            SendCancellableRequestMessages(new FdtList<DtmRequestMessage> { new InitDiagnosticDeviceRequest(GetInvokeId()) });
        }

        protected override void ProcessMessage(DtmResponseMessage dtmResponseMessage)
        {
            try
            {
                if (dtmResponseMessage is InitDiagnosticDeviceResponse response)
                {
                    InitStatus = response.Status;
                    CpuRevision = response.Success
                        ? string.Format(CultureInfo.InvariantCulture, "{0}.{1} / {2}.{3}", response.CpuSoftRevisionMajor, response.CpuSoftRevisionMinor, response.CpuHardRevisionMajor, response.CpuHardRevisionMinor)
                        : string.Empty;
                    return;
                }
            }
            catch (Exception e)
            {
                LogException("ProcessMessages", e);
            }

            base.ProcessMessage(dtmResponseMessage);
        }
    }
}
