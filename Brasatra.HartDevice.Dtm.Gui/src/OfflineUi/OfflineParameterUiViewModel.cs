using Brasatra.HartDevice.Dtm.Configuration;
using Brasatra.HartDevice.Dtm.Gui.OfflineUi.Pages;
using Brasatra.HartDevice.Dtm.Gui.Resources;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Gui;
using SydaRio.DtmManager.Gui.ViewModel;
using DeviceModelTranslator = Brasatra.HartDevice.Dtm.Shared.Resources.ResoureceTranslator;

namespace Brasatra.HartDevice.Dtm.Gui.OfflineUi
{
    /// <summary>
    /// View model of the offline user interface (function 5): the input type page for the
    /// temperature transmitters (Mpt electronics); the HART DTM keeps no offline parameters.
    /// </summary>
    public class OfflineParameterUiViewModel : DtmUiViewModel
    {
        private string _productName = string.Empty;

        public OfflineParameterUiViewModel(IUiFunctionState uiFunctionState)
            : base(uiFunctionState, OperationMode.Offline)
        {
        }

        public PageSelectorViewModel PageSelectorViewModel => PageSelector;

        /// <summary>
        /// Translates the texts of the device model (parameter names, units).
        /// </summary>
        public IResourceProvider DeviceModelResourceProvider { get; private set; }

        /// <summary>
        /// Sets the model name of the device type, which chooses the pages; called before
        /// Initialize.
        /// </summary>
        public void SetProductName(string productName)
        {
            _productName = productName ?? string.Empty;
        }

        protected override void CreateResourceTranslators()
        {
            AddResourceTranslator(new ResXResourceTranslator(ResourceNameSpace, typeof(TextResources)));
            DeviceModelResourceProvider = DeviceModelTranslator.GetDeviceModelResourceProvider("");
        }

        protected override void InitializeFdtDataSource()
        {
            SetFdtDataSource(Fdt.Dtm.Ui.DataSource.BaseLayer);
        }

        protected override void CreatePageViewModels()
        {
            if ((DeviceCasing.GetDtmElectrnicType(_productName) ?? string.Empty).Contains("Mpt"))
            {
                PageSelectorViewModel.AddNode(new PageSelectorItemViewModel(GuiT("InputType"), "MptInputType", typeof(MptInputType), new MptInputTypeViewModel(), this) { IsSelected = true });
            }
        }
    }
}
