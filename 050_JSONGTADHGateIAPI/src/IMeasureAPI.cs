/*
 * Contract for getting the measure list as DHMeasure entities.
 */
using JSON.GTA.DHGate.Entity;

namespace JSON.GTA.DHGate.IAPI
{
    public interface IMeasureAPI
    {
        DHMeasure[] GetMeasureList();
    }
}
