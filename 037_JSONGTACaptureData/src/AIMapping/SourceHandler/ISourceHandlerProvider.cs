/*
 * Declares one step that receives a MappingModel and returns a MappingModel.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.CaptureData.AIMapping.SourceHandler
{
    public interface ISourceHandlerProvider
    {
        MappingModel HandlerSource(MappingModel source);
    }
}
