/*
 * Typed template base; Render(TModel) hands the model to the untyped TemplateBase.Render.
 */
namespace JSON.Libraries.ExcelTemplate.Engine
{
    public abstract class TemplateBase<TModel> : TemplateBase
    {
        public virtual string Render(TModel model)
        {
            return base.Render(model);
        }
    }
}
