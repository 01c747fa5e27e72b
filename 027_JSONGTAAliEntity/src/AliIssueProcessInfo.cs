/*
 * One entry in a dispute's action history: who acted, what was done, the refund suggestion and
 * amounts, attachments, and whether goods were received or are to be returned. Like the other
 * dispute entities, it raises PropertyChanged from change-checking setters and keeps a reference
 * to the AliIssueInfo it belongs to.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
	/// <summary>
	/// 订单纠纷操作历史记录
	/// </summary>
	public class AliIssueProcessInfo : INotifyPropertyChanged
	{
		private string _actionType;
		private string _content;
		private DateTime _gmtCreate;
		private DateTime _gmtModified;
		private bool _isReceivedGoods;
		private MenberType _submitMemberType;
		private string[] _attachments;
		private string _reason;
		private double _issueRefundSuggestion;
		private long _cent;
		private string _refundCurrency;
		private double _refundAmount;
		private bool _issueReturnGoods;

		/// <summary>
		/// IssueID is get-only and copied here, so unlike the solution DTO it stays fixed at the
		/// owner's ID at construction time; a null issue throws NullReferenceException.
		/// </summary>
		public AliIssueProcessInfo(AliIssueInfo issue)
		{
			IssueID = issue.IssueID;
			ownerIssue = issue;
		}

		/// <summary>
		/// ProcessID, IssueID and ownerIssue are plain auto-properties and never call this, so
		/// changes to them are not announced.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// 纠纷流程全局的ID
		/// </summary>
		public long ProcessID { get; set; }
		/// <summary>
		/// 纠纷编号
		/// </summary>
		public long IssueID { get; }

		/// <summary>
		/// 纠纷对象
		/// </summary>
		public AliIssueInfo ownerIssue { get; }

		/// <summary>
		/// 操作类型
		/// </summary>
		public string ActionType
		{
			get { return _actionType; }
			set
			{
				if (_actionType != value)
				{
					_actionType = value;
					OnPropertyChanged(nameof(ActionType));
				}
			}
		}
		/// <summary>
		/// 操作说明
		/// </summary>
		public string Content
		{
			get { return _content; }
			set
			{
				if (_content != value)
				{
					_content = value;
					OnPropertyChanged(nameof(Content));
				}
			}
		}
		/// <summary>
		/// 记录创建时间（也即操作时间）
		/// </summary>
		public DateTime GmtCreate
		{
			get { return _gmtCreate; }
			set
			{
				if (_gmtCreate != value)
				{
					_gmtCreate = value;
					OnPropertyChanged(nameof(GmtCreate));
				}
			}
		}
		/// <summary>
		/// 记录修改时间
		/// </summary>
		public DateTime GmtModified
		{
			get { return _gmtModified; }
			set
			{
				if (_gmtModified != value)
				{
					_gmtModified = value;
					OnPropertyChanged(nameof(GmtModified));
				}
			}
		}
		/// <summary>
		/// 买家是否收到货
		/// </summary>
		public bool IsReceivedGoods
		{
			get { return _isReceivedGoods; }
			set
			{
				// Independent of IssueReturnGoods; each flag only records the value supplied.
				if (_isReceivedGoods != value)
				{
					_isReceivedGoods = value;
					OnPropertyChanged(nameof(IsReceivedGoods));
				}
			}
		}
		/// <summary>
		/// 操作人
		/// </summary>
		public MenberType SubmitMemberType
		{
			get { return _submitMemberType; }
			set
			{
				// MenberType is the same enum used for solution owners in AliIssueProcessDTO.
				if (_submitMemberType != value)
				{
					_submitMemberType = value;
					OnPropertyChanged(nameof(SubmitMemberType));
				}
			}
		}
		/// <summary>
		/// 附件图片URL列表，如果有多个，则以分号（;）分割
		/// </summary>
		public string[] Attachments
		{
			get { return _attachments; }
			set
			{
				// Array compared by reference, so editing elements in place raises nothing.
				if (_attachments != value)
				{
					_attachments = value;
					OnPropertyChanged(nameof(Attachments));
				}
			}
		}
		/// <summary>
		/// 退款原因
		/// </summary>
		public string Reason
		{
			get { return _reason; }
			set
			{
				if (_reason != value)
				{
					_reason = value;
					OnPropertyChanged(nameof(Reason));
				}
			}
		}
		/// <summary>
		/// 售家建议退款金额
		/// </summary>
		public double IssueRefundSuggestion
		{
			get { return _issueRefundSuggestion; }
			set
			{
				// Exact double comparison; the suggestion, its Cent form and RefundAmount are each
				// set independently and never recomputed from one another.
				if (_issueRefundSuggestion != value)
				{
					_issueRefundSuggestion = value;
					OnPropertyChanged(nameof(IssueRefundSuggestion));
				}
			}
		}
		/// <summary>
		/// 4.35以后可用
		/// issueRefundSuggestion* factor
		/// </summary>
		public long Cent
		{
			get { return _cent; }
			set
			{
				if (_cent != value)
				{
					// Nothing in this class derives this from IssueRefundSuggestion, so whoever
					// fills the record must set both.
					_cent = value;
					OnPropertyChanged(nameof(Cent));
				}
			}
		}
		/// <summary>
		/// 退款币种，如USD，CNY等
		/// </summary>
		public string RefundCurrency
		{
			get { return _refundCurrency; }
			set
			{
				if (_refundCurrency != value)
				{
					_refundCurrency = value;
					OnPropertyChanged(nameof(RefundCurrency));
				}
			}
		}
		/// <summary>
		/// 退款金额
		/// </summary>
		public double RefundAmount
		{
			get { return _refundAmount; }
			set
			{
				if (_refundAmount != value)
				{
					_refundAmount = value;
					OnPropertyChanged(nameof(RefundAmount));
				}
			}
		}
		/// <summary>
		/// 是否要退货
		/// </summary>
		public bool IssueReturnGoods
		{
			get { return _issueReturnGoods; }
			set
			{
				if (_issueReturnGoods != value)
				{
					_issueReturnGoods = value;
					OnPropertyChanged(nameof(IssueReturnGoods));
				}
			}
		}
	}
}
