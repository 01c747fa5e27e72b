/*
 * Declares an assembly-internal contract that splits one content string into a list of strings.
 */
using System.Collections.Generic;

namespace JSON.GTA.CaptureData.AIMapping.Splits
{
    interface ISplitProvider
    {
        List<string> Split(string content);
    }
}
