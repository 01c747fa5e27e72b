/*
 * Argument contract carrying the selected category ID, which may be null.
 */
namespace JSON.GTA.Ali.BatchEdit.Processor
{
	/// <summary>
	/// 用于传递已选择的类目ID的类型
	/// </summary>
	public interface ISelectedCategoryIdArgument
	{
		long? SelectedCategoryId { get; set; }
	}
}
