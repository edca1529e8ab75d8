using System;
using System.Linq;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Modbus;
using Fdt.Communication.Modbus.Serial;
using Fdt.Communication.Modbus.TCP;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Network;
using Fdt.Exceptions;
using Fdt.Frame.AuditTrail;
using SydaRio.DtmManager.Communication;
using SydaRio.DtmManager.Communication.Modbus.ClientServer;
using SydaRio.DtmManager.Communication.Modbus.ParameterMapping;
using SydaRio.DtmManager.DtmUiMessages;
using SydaRio.DtmManager.FdtIntegration;
using SydaRio.DtmManager.Globalization;
using SydaRio.DtmManager.Parameter;
using SydaRio.DtmManager.Parameter.Interfaces.Base;
using SydaRio.DtmManager.Parameter.ParameterAccess;
using SydaRio.DtmManager.Parameter.Types;
using System.Collections.Generic;
using Brasatra.ModbusDevice.Dtm.Configuration;
using Brasatra.ModbusDevice.Dtm.Shared;
using Brasatra.PemSpecific.Dtm.Mappings;
using Brasatra.PemSpecific.Dtm;
using Brasatra.MpcSpecific.Dtm.Mappings;

namespace Brasatra.ModbusDevice.Dtm.Communication
{
    /// <summary>
    /// This class implements all the methods for the online parameterization
    /// </summary>
    internal class OnlineOperation : OnlineOperationBase
    {
        private CommunicationJob _uploadCommunicationJob;
        private CommunicationJob _downloadCommunicationJob;
        private IAsyncResult _uploadAsyncResult;
        private IAsyncResult _downloadAsyncResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnlineOperation"/> class.
        /// </summary>
        /// <param name="deviceModel">The device model.</param>
        public OnlineOperation(DeviceModelBase deviceModel)
            : base(deviceModel, DtmOperationExecutionType.Asynchronous)
        {
            // A null job means no transfer is running in that direction.
            _uploadCommunicationJob = null;
            _downloadCommunicationJob = null;
        }

        #region Upload members

        /// <summary>
        /// This method sends all the requests to the field device to carry out an upload, that means the parameters which exist
        /// in both the online and the offline dataset are transferred from the field device to the DTM/Host. All the communication
        /// logic is encapsulated in a communication job; this class controls the progress which is issued by the job. The end of the
        /// communication job is implemented as callback, so the complete communication algorithm runs asynchronously.
        /// </summary>
        /// <param name="operation">The upload operation.</param>
        /// <param name="token">The cancellation token.</param>
        /// <param name="progressCallback">The progress callback <see cref="ProgressCallback"/> which is called with progress between this DTM and the client.</param>
        protected override void ReadDataFromDevice(ManualDtmOperation operation, DtmOperationCancellationToken token, ProgressCallback progressCallback)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            try
            {
                IWorkingCopy workingCopy = this.DeviceModel.OnlineDataset.CreateWorkingCopy();

                _uploadCommunicationJob = new CommunicationJob(this.DeviceModel, workingCopy, DtmOperationExecutionType.Asynchronous, C("UploadParameters"));

                IParameterAccess onlineParameters = this.DeviceModel.OnlineDataset.ParameterAccess;
                IParameterAccess offlineParameters = this.DeviceModel.OfflineDataset.ParameterAccess;

                foreach (var onlineParameter in onlineParameters.AllParameters)
                {
                    // A cancellation throws here, so the catch block below reports it through
                    // operation.SetException instead of letting it escape the method.
                    token.ThrowIfCancellationRequested();

                    // Only parameters that exist in both the online and the offline dataset are
                    // queued for reading. Parameters that exist only online are never read here,
                    // because they would have no offline target in SynchronizeOfflineDataset.
                    if (offlineParameters.AllParameters.Any(p => p.Id == onlineParameter.Id))
                    {
                        _uploadCommunicationJob.AddReadRequest(new ParameterReadRequest() { ParameterId = onlineParameter.Id });
                    }
                }

                // The completion delegate runs when the job ends and finishes the operation. Until
                // then the operation stays open.
                _uploadAsyncResult = _uploadCommunicationJob.BeginExecute(delegate(IAsyncResult asyncResult)
                                                                           {
                                                                               ReadDataJobComplete(asyncResult, operation, token);
                                                                           },
                                                                           delegate(ProgressInfo progressinfo, object asyncState)
                                                                           {
                                                                               ReadDataJobProgress(progressinfo, asyncState, progressCallback);
                                                                           },
                                                                           operation.AsyncState);
            }
            catch (Exception ex)
            {
                // The fields are reset so that a cancel request does not act on a job that was
                // never started.
                _uploadAsyncResult = null;
                _uploadCommunicationJob = null;

                operation.SetException(ex);
            }
        }

        /// <summary>
        /// This method cancels the upload that means the communication job is canceled and freeup the DTM communication channel.
        /// </summary>
        /// <param name="asyncResult">object of the asynchronous function that initiated the cancel request</param>
        public override void CancelReadDataFromDevice(IAsyncResult asyncResult)
        {
            base.CancelReadDataFromDevice(asyncResult);

            // Both fields must be set. They are null before BeginExecute has returned and after
            // completion or failure, and in those cases there is nothing to cancel.
            if (_uploadCommunicationJob != null && _uploadAsyncResult != null)
            {
                _uploadCommunicationJob.CancelExecute(_uploadAsyncResult);
            }
        }

        /// <summary>
        /// This method will be called after an upload is completed. All servers and data container will be informed about the new
        /// available data. In addition the communication job will released.
        /// </summary>
        /// <param name="asyncResult">interface with the information of the asynchronous operation</param>
        /// <param name="uploadOperation">interface to the DTM Manager to update the progress</param>
        /// <param name="token">The cancellation token.</param>
        private void ReadDataJobComplete(IAsyncResult asyncResult, ManualDtmOperation uploadOperation, DtmOperationCancellationToken token)
        {
            try
            {
                // This is cleared before EndExecute so that a cancel arriving after completion
                // does not call CancelExecute on a job that has already finished.
                _uploadAsyncResult = null;

                // EndExecute rethrows any failure of the job. The catch below then reports it, and
                // the offline dataset is neither synchronized nor saved.
                _uploadCommunicationJob.EndExecute(asyncResult);
                // This must run before the save so that the persisted offline dataset holds the
                // values just read from the device.
                this.SynchronizeOfflineDataset(token);

                this.DeviceModel.SaveOfflineDatasetWithTransaction();

                // notify GUI
                OfflineDataUpdateMessage message = new OfflineDataUpdateMessage();
                this.DeviceModel.DtmComponent.Functions.SendUiFunctionEvent(message);

                DisplayParamsWithError();
                uploadOperation.SetCompleted();
            }
            catch (Exception ex)
            {
                uploadOperation.SetException(ex);
            }
            finally
            {
                // The job is released on success and on failure alike, so that a later upload
                // starts from a null job.
                _uploadCommunicationJob = null;
            }
        }

        /// <summary>
        /// Called from the communication job whenever progress has been made.
        /// </summary>
        /// <param name="progressinfo">the progress reported by the communication job</param>
        /// <param name="asyncState">the state of the asynchronous operation</param>
        /// <param name="progressCallback">interface to the DTM Manager to update the progress</param>
        private void ReadDataJobProgress(ProgressInfo progressinfo, object asyncState, ProgressCallback progressCallback)
        {
            if (progressinfo != null && progressCallback != null)
            {
                // A fresh ProgressInfo carrying only the percentage and the message is passed on,
                // rather than the job's own instance.
                ProgressInfo progressInfo = new ProgressInfo(progressinfo.PercentComplete) { Message = progressinfo.Message };
                progressCallback(progressInfo, asyncState);
            }
        }

        #endregion Upload

        #region Download member

        /// <summary>
        /// This method sends all the requests to the field device to carry out a download starting from the host,
        /// that means the editable offline parameters are transferred to the field device. Bool parameters are written
        /// as single coils using the device specific Modbus mappings. All other communication logic is encapsulated in a
        /// communication job; this class controls the progress which is issued by the job. The end of the communication job
        /// is implemented as callback, so the complete communication algorithm runs asynchronously.
        /// </summary>
        /// <param name="operation">The download section operation.</param>
        /// <param name="token">The cancellation token.</param>
        /// <param name="progressCallback">interface to the DTM Manager to update the progress</param>
        protected override void WriteDataToDevice(ManualDtmOperation operation, DtmOperationCancellationToken token, ProgressCallback progressCallback)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            try
            {
                IWorkingCopy workingCopy = this.DeviceModel.OnlineDataset.CreateWorkingCopy();

                _downloadCommunicationJob = new CommunicationJob(this.DeviceModel, workingCopy, DtmOperationExecutionType.Asynchronous, C("DownloadParameters"));

                IParameterAccess onlineParameters = this.DeviceModel.OnlineDataset.ParameterAccess;
                IParameterAccess offlineParameters = this.DeviceModel.OfflineDataset.ParameterAccess;

                FdtList<TransactionRequest> transactionRequests = new FdtList<TransactionRequest>();
                IList<ModbusParameterMappingBase> mappings = null;

                //Use GetDeviceType method of RuntimeInformation component to get the currently selected device. 
                string deviceTypeName = DeviceModel. DtmComponent.RuntimeInformation.GetDeviceType(this.DeviceModel. DtmComponent.RuntimeInformation.ActiveDeviceType).Identity.Name;
                INetworkData networkData=this.DeviceModel.NetworkData;

                // The electronic type selects the coil address mapping. PEM devices use a fixed
                // mapping, while Mpc3Modbus builds its mapping from the network data.
                string electronicType = DeviceCasing.GetDtmElectrnicType(deviceTypeName);
                switch (electronicType)
                {
                    case "PEM-1000":
                    case "PEM-0500":
                        //Get Pem Mappings
                        var pemMapping = new PemMapping();
                        pemMapping.SetupBusMapping();
                        mappings = pemMapping.GetMappings();
                        VerifyAndRetreiveDeviceRevision(offlineParameters);
                        break;
                    case "Mpc3Modbus":
                        var mpcMapping = new MpcMapping(networkData);
                        mpcMapping.SetupBusMapping();
                        mappings = mpcMapping.GetMappings();
                        break;
                }


                foreach (IParameter onlineParameter in onlineParameters.AllParameters)
                {
                    token.ThrowIfCancellationRequested();

                    IValueProperties onlineValueProperty = onlineParameter as IValueProperties;
                    IValueProperties offlineValueProperty = offlineParameters.AllParameters.FirstOrDefault(p => p.Id == onlineParameter.Id) as IValueProperties;

                    if(onlineValueProperty!= null && offlineValueProperty!=null)
                    {
                        // Bool parameters do not go through the communication job. They are
                        // collected as Modbus single-coil writes instead.
                        if((offlineValueProperty is BoolOfflineParameter)==false)
                        {
                            // Only editable parameters that exist for the current device revision
                            // are written. The revision is set by VerifyAndRetreiveDeviceRevision
                            // for PEM devices when it is still null.
                            if ((offlineValueProperty as IBaseProperties).IsEditable
                                 && Brasatra.PemSpecific.Dtm.VersionDifferences.IsParameterAvailable(((DeviceModel)this.DeviceModel).DeviceRevision,
                                 (offlineValueProperty as IParameter).Id))
                            {
                                // The description is taken before SetValue so that it records the
                                // value the online dataset held before it was overwritten with the
                                // offline value.
                                ParameterDescription originalParamDescription = CreateParameterDescription(onlineParameter);

                                // set online parameter to the value of the offline parameter
                                onlineValueProperty.SetValue(offlineValueProperty.GetValue());

                                _downloadCommunicationJob.AddWriteRequest(new ParameterWriteRequest()
                                {
                                       ParameterId = onlineParameter.Id,
                                       ParameterOriginalValue = originalParamDescription
                                });
                            }
                        }
                        else
                        {
                            BoolOfflineParameter bit = offlineValueProperty as BoolOfflineParameter;

                            // A bool parameter without an entry in the device mapping is skipped
                            // silently.
                            ModbusParameterMappingBase mapping = mappings.FirstOrDefault(item => item.ParameterId == bit.Id);
                            if (mapping != null)
                            {
                                transactionRequests.Add(new ModbusWriteSingleCoilRequest( mapping.Address, bit.Value));
                            }
                            
                        }
    
                    }
                    
                }

                // The coils are written synchronously and before the communication job starts. A
                // coil write failure is thrown from here, so the job is not started and the catch
                // below passes the failure to the operation.
                WriteSingleCoilToDevice(transactionRequests, operation);
                // The completion delegate finishes the operation when the job ends. Until then the
                // operation stays open.
                _downloadAsyncResult = _downloadCommunicationJob.BeginExecute(delegate(IAsyncResult asyncResult)
                {
                    WriteDataJobComplete(asyncResult, operation, token);
                },
                delegate(ProgressInfo progressinfo, object asyncState)
                {
                    WriteDataJobProgress(progressinfo, asyncState, progressCallback);
                },
                operation.AsyncState);
            }
            catch (Exception ex)
            {
                // The fields are reset so that a cancel request does not act on a job that was
                // never started.
                _downloadAsyncResult = null;
                _downloadCommunicationJob = null;

                operation.SetException(ex);
            }
        }

        private void VerifyAndRetreiveDeviceRevision(IParameterAccess offlineParameters)
        {
            if (((DeviceModel)this.DeviceModel).DeviceRevision == null)
            {
                // The revision is built from offline values only when no revision is known yet.
                // Once set, it is reused for every later download.
                FloatOfflineParameter softwareVersionParameter = offlineParameters.AllParameters.FirstOrDefault(p => p.Id == ParameterIds.SoftwareVersionId) as FloatOfflineParameter;
                FloatOfflineParameter hardwareVersionParameter = offlineParameters.AllParameters.FirstOrDefault(p => p.Id == ParameterIds.HardwareVersionId) as FloatOfflineParameter;
                IntOfflineParameter softwareRevisionParameter = offlineParameters.AllParameters.FirstOrDefault(p => p.Id == ParameterIds.SoftwareRevisionId) as IntOfflineParameter;
                ((DeviceModel)this.DeviceModel).DeviceRevision = new DeviceRevision(hardwareVersionParameter.Value, softwareVersionParameter.Value, softwareRevisionParameter.Value, "");
            }
        }

        private void WriteSingleCoilToDevice(FdtList<TransactionRequest> requests, ManualDtmOperation writeDataOperation)
        {
            // With no bool parameters there is nothing to send, and no transaction job is created.
            if (requests.Count == 0)
            {
                return;
            }

            // The job is created as synchronous and its callbacks are empty. The outcome is taken
            // only from EndExecute below.
            TransactionJob transactionJob = new TransactionJob(this.DeviceModel.CommunicationProvider, DeviceModel.DtmComponent, DtmOperationExecutionType.Synchronous);
            IAsyncResult writeAsyncResult = transactionJob.BeginExecute(requests, delegate(IAsyncResult ar) { }, delegate(ProgressInfo progressInfo, object asyncState) { }, null);
            FdtList<TransactionResponse> responses = new FdtList<TransactionResponse>();

            transactionJob.EndExecute(writeAsyncResult);
        }

        /// <summary>
        /// This method cancels the download that means the communication job is canceled and freeup the DTM communication channel.
        /// </summary>
        /// <param name="asyncResult">object of the asynchronous function that initiated the cancel request</param>
        public override void CancelWriteDataToDevice(IAsyncResult asyncResult)
        {
            base.CancelWriteDataToDevice(asyncResult);

            // The same rule applies as for the upload: cancel only while a job is started and not
            // yet completed.
            if (_downloadCommunicationJob != null && _downloadAsyncResult != null)
            {
                _downloadCommunicationJob.CancelExecute(_downloadAsyncResult);
            }
        }

        /// <summary>
        /// This method will be called after an download is completed. All servers and data container will be informed about the new
        /// available data. In addition the communication job will released.
        /// </summary>
        /// <param name="asyncResult">interface with the information of the asynchronous operation</param>
        /// <param name="writeDataOperation">interface to the DTM Manager to update the progress</param>
        /// <param name="token">The cancellation token.</param>
        private void WriteDataJobComplete(IAsyncResult asyncResult, ManualDtmOperation writeDataOperation, DtmOperationCancellationToken token)
        {
            try
            {
                // This is cleared first so that a cancel after completion does not target the
                // finished job.
                _downloadAsyncResult = null;
                _downloadCommunicationJob.EndExecute(asyncResult);

                // notify GUI
                OfflineDataUpdateMessage message = new OfflineDataUpdateMessage();
                // The offline dataset is not changed by a download, but the UI is still told to
                // refresh.
                this.DeviceModel.DtmComponent.Functions.SendUiFunctionEvent(message);

                DisplayParamsWithError();
                writeDataOperation.SetCompleted();
            }
            catch (Exception ex)
            {
                writeDataOperation.SetException(ex);
            }
            finally
            {
                // The job is released even when EndExecute throws.
                _downloadCommunicationJob = null;
            }
        }

        /// <summary>
        /// Called from the communication job whenever progress has been made.
        /// </summary>
        /// <param name="progressinfo">the progress reported by the communication job</param>
        /// <param name="asyncState">the state of the asynchronous operation</param>
        /// <param name="progressCallback">interface to the DTM Manager to update the progress</param>
        private void WriteDataJobProgress(ProgressInfo progressinfo, object asyncState, ProgressCallback progressCallback)
        {
            if (progressinfo != null && progressCallback != null)
            {
                // A fresh ProgressInfo carrying only the percentage and the message is passed on,
                // rather than the job's own instance.
                ProgressInfo progressInfo = new ProgressInfo(progressinfo.PercentComplete) { Message = progressinfo.Message };
                progressCallback(progressInfo, asyncState);
            }
        }

        /// <summary>
        /// This method read the device status which is not supported by this device family. It will be called by a client of the DTM intf. 
        /// The operation is executed by the DTM Manager.
        /// </summary>
        /// <param name="operation">Operation instance contains if needed further context data and is used to call back the status to the DTM Manager</param>
        /// <param name="progressCallback">interface to the DTM Manager to update the progress</param>
        protected override void ReadDeviceStatus(ManualDtmOperation<DeviceStatus> operation, ProgressCallback progressCallback)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            // This device family reports no status, so the result is always NoStatusInformation.
            operation.SetResult(new DeviceStatus(StatusFlag.NoStatusInformation)); 
        }
        #endregion

        #region OpenCancelTransfer

        /// <summary>
        /// The method GetSupportedTransfers returns the supported transfer directions by the DTM. This function does not need to create
        /// a transaction, because this info could be retrieved before a online transaction is created.
        /// </summary>
        /// <returns>the transfer directions supported by the DTM</returns>
        protected override SupportedTransfer GetSupportedTransfers()
        {
            // Both reading from and writing to the device are supported.
            return (SupportedTransfer.ReadDevice | SupportedTransfer.WriteDevice);
        }

        #endregion

        private void SynchronizeOfflineDataset(DtmOperationCancellationToken token)
        {
            foreach (IParameter sourceParameter in this.DeviceModel.OnlineDataset.ParameterAccess.AllParameters)
            {
                token.ThrowIfCancellationRequested();

                if (sourceParameter is IBaseProperties &&
                    sourceParameter is IValueProperties &&
                    sourceParameter is IOnlineProperties)
                {
                    IParameter destParameter = this.DeviceModel.OfflineDataset.ParameterAccess.AllParameters.FirstOrDefault(p => p.Id == sourceParameter.Id);

                    if (destParameter is IBaseProperties && destParameter is IValueProperties)
                    {
                        if (!(sourceParameter as IBaseProperties).IsValid ||
                            (sourceParameter as IOnlineProperties).IsInsecure)
                        {
                            this.DeviceModel.DtmComponent.Logger.LogError(this, string.Format("Failed to synchronize OnlineDataset and OfflineDataset, parameter {0} in OnlineDataset is invalid or insecure.", sourceParameter.Id));
                            // Synchronization stops at the first invalid or insecure online
                            // parameter. An exception is raised, so the upload is neither saved
                            // nor completed.
                            throw new InvalidOperationException(string.Format("Failed to synchronize OnlineDataset and OfflineDataset, parameter {0} in OnlineDataset is invalid or insecure.", sourceParameter.Id));
                        }

                        (destParameter as IValueProperties).SetValue((sourceParameter as IValueProperties).GetValue());
                    }
                }
            }
        }

        private ParameterDescription CreateParameterDescription(IParameter parameter)
        {
            string identifier = parameter.Id;
            // "?" stands in for the unit, label and value when the parameter does not provide
            // them. It is also used for the value of an insecure parameter, so that no unconfirmed
            // value is shown.
            string value = "?";
            string unit = "?";
            string description = "?";

            IBaseProperties baseParameter = parameter as IBaseProperties;
            if (baseParameter != null)
            {
                unit = DeviceModel.ResourceProvider.TranslateToken(baseParameter.Unit);
                description = DeviceModel.ResourceProvider.TranslateToken(baseParameter.Label);
            }

            IOnlineProperties onlineParameter = parameter as IOnlineProperties;
            if (onlineParameter != null && onlineParameter.IsInsecure)
            {
                value = "?";
            }
            else
            {
                IValueProperties valueParameter = parameter as IValueProperties;
                if (valueParameter != null)
                {
                    value = valueParameter.GetValue().ToString();
                }
            }

            return new ParameterDescription(identifier, value, unit)
            {
                Descriptor = description
            };
        }

        private void DisplayParamsWithError()
        {
            List<string> paramErrors = new List<string>();
            foreach (IParameter parameter in DeviceModel.OnlineDataset.ParameterAccess.AllParameters)
            {
                if (parameter.HasProperty(13))
                {
                    ResourceToken tooltip = parameter.GetProperty<ResourceToken>(13);
                    if (tooltip != null)
                    {
                        // Validation messages are inserted at the front, so they come before all
                        // error messages and appear in reverse parameter order.
                        paramErrors.Insert(0, "Validation: " + (parameter.Id) + " - " + tooltip.ToString());
                    }
                }

                if (parameter.HasProperty(14))
                {
                    var propType = parameter.GetPropertyType(14);
                    string exception = parameter.GetProperty<string>(14);
                    // Both null and empty error texts are ignored.
                    if (exception != "" && exception != null)
                    {
                        // Error texts are cut to their first 30 characters. For example, a
                        // 45-character message keeps only characters 0 to 29.
                        paramErrors.Add("Error: " + (parameter.Id) + " - " + (exception.Length > 30 ? exception.Substring(0, 30) : exception));
                    }
                }
            }

            // The text starts with a line break, and each entry ends with one, so every entry sits
            // on its own line below the heading.
            String paramResults = "\r\n";

            foreach (String p in paramErrors)
            {
                paramResults = paramResults + p + "\r\n";
            }

            // The warning is logged after every upload and download, even when no parameter
            // reported an error. In that case the list part is just a line break.
            DeviceModel.DtmComponent.Logger.LogWarning(this, new Exception("DownloadUploadParamErrors"), String.Format("An exception occured in reading/writing parameters:{0}", paramResults));
        }
    }
}
