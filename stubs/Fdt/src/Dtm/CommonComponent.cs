// Stand-in for the FDT 2.0 common-component contract and infrastructure types (attributes, host services, DTM operations), written from the product's calls.
using System;

using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
    /// <summary>
    /// How a user interface control is hosted.
    /// </summary>
    public enum UiControlType
    {
        /// <summary>Embedded in the frame.</summary>
        Embedded,

        /// <summary>As an MDI window.</summary>
        MDI
    }

    /// <summary>
    /// Marks the device model class of a DTM.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DtmDeviceModelAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a user interface function class with its function id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DtmUserInterfaceFunctionAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="functionId">The function id.</param>
        public DtmUserInterfaceFunctionAttribute(int functionId)
        {
            FunctionId = functionId;
        }

        /// <summary>Gets the function id.</summary>
        public int FunctionId { get; }
    }

    /// <summary>
    /// Tells how the control of a user interface function is hosted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DtmUserInterfaceFunctionControlAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="type">The hosting type.</param>
        public DtmUserInterfaceFunctionControlAttribute(UiControlType type)
        {
            Type = type;
        }

        /// <summary>Gets the hosting type.</summary>
        public UiControlType Type { get; }
    }
}

namespace Fdt.Dtm.CommonComponent.Contract.DtmOperations
{
    /// <summary>
    /// How a DTM operation is executed.
    /// </summary>
    public enum DtmOperationExecutionType
    {
        /// <summary>Unknown.</summary>
        Unknown,

        /// <summary>Chosen by the controller.</summary>
        Automatic,

        /// <summary>On another thread; the caller waits with End.</summary>
        Asynchronous,

        /// <summary>On the calling thread.</summary>
        Synchronous,

        /// <summary>On the user interface thread.</summary>
        GUI,

        /// <summary>On another thread; nobody waits.</summary>
        FireAndForget
    }

    /// <summary>
    /// The device status flags.
    /// </summary>
    public enum StatusFlag
    {
        /// <summary>No status information available.</summary>
        NoStatusInformation
    }

    /// <summary>
    /// The status of a device.
    /// </summary>
    public class DeviceStatus
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="flag">The status flag.</param>
        public DeviceStatus(StatusFlag flag)
        {
            Flag = flag;
        }

        /// <summary>Gets the status flag.</summary>
        public StatusFlag Flag { get; }
    }

    /// <summary>
    /// Runs DTM operations.
    /// </summary>
    public interface IDtmOperationController
    {
        /// <summary>
        /// Starts the body of an operation.
        /// </summary>
        /// <param name="group">The operation group.</param>
        /// <param name="operation">The operation.</param>
        /// <param name="executionType">How to run it.</param>
        void Start(string group, ManualDtmOperation operation, DtmOperationExecutionType executionType);
    }
}

namespace Fdt.Dtm.CommonComponent.Infrastructure
{
    /// <summary>
    /// The identity of a device type.
    /// </summary>
    public class DeviceIdentity
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="name">The device type name.</param>
        public DeviceIdentity(string name)
        {
            Name = name;
        }

        /// <summary>Gets the device type name.</summary>
        public string Name { get; }
    }

    /// <summary>
    /// Describes a device type the DTM supports.
    /// </summary>
    public class DeviceTypeInfo
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="identity">The identity.</param>
        public DeviceTypeInfo(DeviceIdentity identity)
        {
            Identity = identity;
        }

        /// <summary>Gets the identity.</summary>
        public DeviceIdentity Identity { get; }
    }

    /// <summary>
    /// The host services a DTM reaches through its component.
    /// </summary>
    public interface IDtmComponent
    {
        /// <summary>Gets the operation controller.</summary>
        IDtmOperationController DtmOperation { get; }

        /// <summary>Gets the function services.</summary>
        IDtmFunctions Functions { get; }

        /// <summary>Gets the logger.</summary>
        IDtmLogger Logger { get; }

        /// <summary>Gets the frame application.</summary>
        IFrameApplication FrameApplication { get; }

        /// <summary>Gets the runtime information.</summary>
        IRuntimeInformation RuntimeInformation { get; }
    }

    /// <summary>
    /// Function services of the host.
    /// </summary>
    public interface IDtmFunctions
    {
        /// <summary>
        /// Sends an event to the open user interface functions.
        /// </summary>
        /// <param name="message">The event.</param>
        void SendUiFunctionEvent(DtmEventMessage message);
    }

    /// <summary>
    /// The logger of the host.
    /// </summary>
    public interface IDtmLogger
    {
        /// <summary>Logs an error.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        void LogError(object sender, Exception exception, string message);

        /// <summary>Logs an error.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="message">The message.</param>
        void LogError(object sender, string message);

        /// <summary>Logs a warning.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        void LogWarning(object sender, Exception exception, string message);
    }

    /// <summary>
    /// The frame application.
    /// </summary>
    public interface IFrameApplication
    {
        /// <summary>Gets the user interface services of the frame.</summary>
        IFrameUi FrameUi { get; }
    }

    /// <summary>
    /// User interface services of the frame.
    /// </summary>
    public interface IFrameUi
    {
        /// <summary>
        /// Shows a message box and returns the answer. Generic so this assembly needs no WPF
        /// reference; callers pass the WPF message box enums.
        /// </summary>
        /// <typeparam name="TButton">Type of the button set.</typeparam>
        /// <typeparam name="TImage">Type of the icon.</typeparam>
        /// <typeparam name="TResult">Type of the answer.</typeparam>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="button">The buttons.</param>
        /// <param name="image">The icon.</param>
        /// <param name="defaultResult">The default answer.</param>
        /// <returns>The answer.</returns>
        TResult ShowMessageBox<TButton, TImage, TResult>(string text, string caption, TButton button, TImage image, TResult defaultResult);
    }

    /// <summary>
    /// Runtime information about the DTM instance.
    /// </summary>
    public interface IRuntimeInformation
    {
        /// <summary>Gets the id of the active device type.</summary>
        string ActiveDeviceType { get; }

        /// <summary>Gets the label of the DTM instance.</summary>
        string DtmSystemGuiLabel { get; }

        /// <summary>Gets the system tag of the DTM instance.</summary>
        Guid DtmSystemTag { get; }

        /// <summary>
        /// Gets a device type by id.
        /// </summary>
        /// <param name="deviceTypeId">The device type id.</param>
        /// <returns>The device type.</returns>
        DeviceTypeInfo GetDeviceType(string deviceTypeId);
    }
}
