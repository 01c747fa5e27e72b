/*
 * Reuses the Kuaixitong logistics client unchanged, under its own class name.
 */
using JSON.GTA.Logistics;

namespace JSON.GTA.Logistics
{
    public class Etg56LogisticsBLL : KuaixitongLogisticsBLL
    {
    }
}
