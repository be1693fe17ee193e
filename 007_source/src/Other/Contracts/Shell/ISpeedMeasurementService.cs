/*
 * Creates a speed measurement agent for a given total quantity.
 */
namespace JalvaDor.Contracts.Shell
{
    public interface ISpeedMeasurementService
    {
        ISpeedMeasurementAgent GetSpeedMasurementAgent(long totalQuantity);
    }
}
