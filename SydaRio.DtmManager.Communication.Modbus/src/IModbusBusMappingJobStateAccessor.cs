/*
 * Exposes job state: whether a parameter may be mapped, and marking dependents of a failed read
 * insecure.
 */
namespace SydaRio.DtmManager.Communication.Modbus
{
    public interface IModbusBusMappingJobStateAccessor
    {
        bool CanBeMapped(string parameterId);

        void SetDependentParametersToInsecureState(string parameterFailedToRead, string errorMessage);
    }
}
