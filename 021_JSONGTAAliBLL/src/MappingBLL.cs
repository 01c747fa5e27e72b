/*
 * Passes category and attribute mappings, from source names to target ids and values, through to a
 * mapping DAL. Blank or whitespace input is answered here without reaching the DAL: reads return 0
 * or an empty list, and saves do nothing.
 */
using JSON.GTA.Ali.DAL;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BLL
{
	/// <summary>
	/// 类目属性映射业务逻辑
	/// </summary>
	public class MappingBLL
	{
		private IMappingDAL _dal;

		public MappingBLL()
		{
			// Each MappingBLL gets its own DAL from the factory.
			_dal = DALFactory.EnsureInstance.CreateMappingDAL();
		}

		/// <summary>
		/// 读取源类目对应的类目编号
		/// </summary>
		public long ReadCategory(string sourceCateName)
		{
			return _dal.ReadCategory(sourceCateName);
		}

		/// <summary>
		/// 保存源类目对应的类目编号
		/// </summary>
		public void SaveCategory(string sourceCateName, long cateId)
		{
			_dal.SaveCategory(sourceCateName, cateId);
		}

		/// <summary>
		/// 读取源属性名对应的属性编号
		/// </summary>
		public long ReadAttributeName(long cateId, string sourceAttrName)
		{
			// A blank attribute name returns 0 without a DAL lookup.
			if (!string.IsNullOrWhiteSpace(sourceAttrName))
			{
				return _dal.ReadAttributeName(cateId, sourceAttrName);
			}
			return 0L;
		}

		/// <summary>
		/// 读取目标属性对应的源属性名
		/// </summary>
		public List<string> ReadAttributeName(long cateId, long targetAttrId)
		{
			return _dal.ReadAttributeName(cateId, targetAttrId);
		}

		/// <summary>
		/// 读取源属性值对应的目标属性值
		/// </summary>
		public List<AliProductProperty> ReadAttributeValue(long cateId, string sourceAttrName, string sourceAttrValue)
		{
			// Only the value is checked; a blank source name is still passed to the DAL.
			if (!string.IsNullOrWhiteSpace(sourceAttrValue))
			{
				return _dal.ReadAttributeValue(cateId, sourceAttrName, sourceAttrValue);
			}
			return new List<AliProductProperty>();
		}

		/// <summary>
		/// 保存属性映射
		/// </summary>
		public void SaveAttribute(long cateId, string sourceAttrName, string sourceAttrValue, long targetAttrId, List<AliProductProperty> targetAttrValue)
		{
			// The save is skipped for a blank value; the attribute name is not checked.
			if (!string.IsNullOrWhiteSpace(sourceAttrValue))
			{
				_dal.SaveAttribute(cateId, sourceAttrName, sourceAttrValue, targetAttrId, targetAttrValue);
			}
		}

		/// <summary>
		/// 保存属性映射
		/// </summary>
		public void SaveAttribute(long cateId, string sourceAttrName, string sourceAttrValue, long targetAttrId)
		{
			// Same rule as the overload above, for the form that takes no target values.
			if (!string.IsNullOrWhiteSpace(sourceAttrValue))
			{
				_dal.SaveAttribute(cateId, sourceAttrName, sourceAttrValue, targetAttrId);
			}
		}
	}
}
