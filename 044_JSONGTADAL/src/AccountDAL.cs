/*
 * Stores local login accounts, their shops, per-shop database locations and viewed-notice ids in
 * the SQLite database at Connections.MainDB, and keeps shop settings as text files under each
 * shop's database folder. Most methods open their own connection and run one statement or batch.
 * On failure they show the message through StaticConfiguration.DatabaseShowMessage and then
 * rethrow, either the same exception or a wrapping one. Lists from GetSourceShopList fit
 * ReplaceLocalShop's sourceShops, and its result fits GetLocalShops' newShops. ChcekSystem clears
 * stored passwords and ShopType 1 tokens when the recorded system id changes.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;

namespace JSON.GTA.DAL
{
	/// <summary>
	/// Implements IAccountDAL with no fields. Every call works only through the database and the
	/// settings files, and no state is kept between calls.
	/// </summary>
	public class AccountDAL : IAccountDAL
	{
		/// <summary>
		/// Reads every LocalAccounts row into a LocalAccount and returns them newest login first.
		/// OrderByDescending treats a null LastLoginTime as lower than any date, so accounts whose
		/// time failed to parse come last.
		/// </summary>
		public LocalAccount[] GetList()
		{
			try
			{
				DataTable localAccount = null;
				// LastLoginTime is cast to text in SQL so it reaches DateTime.TryParse as a
				// string, which is parsed with the current culture. The using block disposes the
				// table once the array is built.
				using (localAccount = SqliteHelper.ExecuteDataTable(Connections.MainDB, CommandType.Text, "select LocalId,AccountName,AccountPassword,LastShopId,MemberId,cast(LastLoginTime as varchar) LastLoginTime from LocalAccounts", new SQLiteParameter[0]))
				{
					List<LocalAccount> localAccounts = new List<LocalAccount>();
					foreach (DataRow row in localAccount.Rows)
					{
						LocalAccount localAccount1 = new LocalAccount();
						localAccount1.LocalId = ConvertExt.ToInt32(row["LocalId"], 0);
						// The name is trimmed but the password is kept exactly as stored. A NULL
						// password comes through DBNull.ToString as an empty string, not null.
						localAccount1.AccountName = row["AccountName"].ToString().Trim();
						localAccount1.AccountPassword = row["AccountPassword"].ToString();
						localAccount1.LastShopId = ConvertExt.ToInt32(row["LastShopId"], 0);
						localAccount1.MemberId = ConvertExt.ToInt32(row["MemberId"], 0);
						if (row[4] != null)
						{
							// The starting value does not matter. TryParse overwrites it and sets
							// MinValue on failure, which is why the else branch stores null
							// instead of using it.
							DateTime dateTime = DateTime.Now;
							if (DateTime.TryParse(row["LastLoginTime"].ToString(), out dateTime))
							{
								localAccount1.LastLoginTime = new DateTime?(dateTime);
							}
							else
							{
								localAccount1.LastLoginTime = null;
							}
						}
						// The row is added whether or not a login time was set, so every table row
						// yields one account.
						localAccounts.Add(localAccount1);
					}
					return (
						from u in localAccounts
						orderby u.LastLoginTime descending
						select u).ToArray<LocalAccount>();
				}
			}
			catch (Exception exception)
			{
				// The connection string is shown as context for the message, and the caught
				// exception is passed on to the caller.
				StaticConfiguration.DatabaseShowMessage(exception.Message, Connections.MainDB);
				throw exception;
			}
		}

		/// <summary>
		/// Removes an account's LocalShops rows and then its LocalAccounts row, as two statements
		/// in one command on one connection without a transaction. Returns true when
		/// ExecuteNonQuery reports any affected rows.
		/// </summary>
		public bool Delete(int localId)
		{
			// Zero and negative ids are rejected before any connection is opened.
			if (localId <= 0)
			{
				throw new ArgumentNullException("localId");
			}
			bool flag = false;
			bool result;
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
					{
						StringBuilder stringBuilder = new StringBuilder();
						// The shop rows are deleted before the account row. Both statements go
						// into one CommandText and run in that order within a single
						// ExecuteNonQuery call.
						stringBuilder.AppendLine(string.Format("delete from LocalShops where LocalId = {0};", localId));
						stringBuilder.AppendLine(string.Format("delete from LocalAccounts where LocalId = {0};", localId));
						sQLiteCommand.CommandText = stringBuilder.ToString();
						flag = (sQLiteCommand.ExecuteNonQuery() > 0);
						result = flag;
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw exception;
				}
				finally
				{
					sQLiteConnection.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// Inserts a new LocalAccounts row when localAccount is null, otherwise updates that row.
		/// Both paths stamp the current time and the member's id. The password is stored only when
		/// rememberPassword is true; otherwise the column is set to NULL. Returns the new or
		/// updated object. Any failure is shown, then wrapped in a new exception whose message ends
		/// with the original message.
		/// </summary>
		public LocalAccount ReplaceLocalAccount(MemberInfo member, LocalAccount localAccount, bool rememberPassword)
		{
			if (member == null)
			{
				throw new ArgumentNullException("member");
			}
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					// One timestamp is taken so the stored row and the returned object carry the
					// same LastLoginTime.
					DateTime now = DateTime.Now;
					if (localAccount == null)
					{
						// The insert and last_insert_rowid run as one batch on the same
						// connection, so the scalar is the id just generated. New rows start with
						// LastShopId 0. The from clause makes the select yield the same value once
						// per account row, and ExecuteScalar reads only the first.
						using (SQLiteCommand sQLiteCommand = new SQLiteCommand("insert into LocalAccounts(AccountName,AccountPassword,LastShopId,LastLoginTime,MemberId) values (@AccountName,@AccountPassword,0,@LastLoginTime,@MemberId); select last_insert_rowid() from LocalAccounts;", sQLiteConnection))
						{
							sQLiteCommand.Parameters.AddWithValue("@AccountName", member.Account);
							if (rememberPassword)
							{
								sQLiteCommand.Parameters.AddWithValue("@AccountPassword", member.Password);
							}
							else
							{
								sQLiteCommand.Parameters.AddWithValue("@AccountPassword", DBNull.Value);
							}
							sQLiteCommand.Parameters.AddWithValue("@LastLoginTime", now);
							sQLiteCommand.Parameters.AddWithValue("@MemberId", member.GetMemberId());
							int num = ConvertExt.ToInt32(sQLiteCommand.ExecuteScalar(), 0);
							// An id that is zero, or that cannot be read (fallback 0), counts as a
							// failed save. This throw is then wrapped by the catch below.
							if (num <= 0)
							{
								throw new Exception("保存账号时出现未知错误，请重试");
							}
							// The returned object carries member.Password even when the column was
							// written as NULL. The caller's copy therefore keeps the password
							// while the stored row does not.
							localAccount = new LocalAccount()
							{
								LocalId = num,
								AccountName = member.Account,
								AccountPassword = member.Password,
								LastLoginTime = new DateTime?(now),
								MemberId = member.GetMemberId()
							};
						}
					}
					else
					{
						// The update is keyed on localAccount.LocalId. If no row has that id,
						// nothing changes, no error is raised, and the object is still returned.
						using (SQLiteCommand sQLiteCommand1 = new SQLiteCommand("update LocalAccounts set AccountName = @AccountName,AccountPassword = @AccountPassword,LastLoginTime = @LastLoginTime,MemberId=@MemberId where LocalId = @LocalId;", sQLiteConnection))
						{
							sQLiteCommand1.Parameters.AddWithValue("@LocalId", localAccount.LocalId);
							sQLiteCommand1.Parameters.AddWithValue("@AccountName", member.Account);
							if (rememberPassword)
							{
								sQLiteCommand1.Parameters.AddWithValue("@AccountPassword", member.Password);
							}
							else
							{
								sQLiteCommand1.Parameters.AddWithValue("@AccountPassword", DBNull.Value);
							}
							sQLiteCommand1.Parameters.AddWithValue("@LastLoginTime", now);
							sQLiteCommand1.Parameters.AddWithValue("@MemberId", member.GetMemberId());
							sQLiteCommand1.ExecuteNonQuery();
							// Only the password and login time are copied back. AccountName and
							// MemberId on the passed object keep their earlier values, although
							// the row now holds the member's.
							localAccount.AccountPassword = member.Password;
							localAccount.LastLoginTime = new DateTime?(now);
						}
					}
					return localAccount;
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw new Exception(string.Concat("user账号信息修改失败,", exception.Message), exception);
				}
			}
		}

		/// <summary>
		/// Loads the account's LocalShops rows into OnlineShop objects in database order. Missing
		/// values take the defaults given to GetValue, and Sort falls back to 999999. The tokens
		/// are read too, so ReplaceLocalShop can judge authorisation from the stored AccessToken.
		/// ReplaceLocalShop later removes matched entries from such a list.
		/// </summary>
		public List<OnlineShop> GetSourceShopList(int accountLocalId)
		{
			List<OnlineShop> onlineShops;
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					List<OnlineShop> onlineShops1 = new List<OnlineShop>();
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand(string.Concat("select LocalId,ShopId,ShopIdentity,ShopType,Nickname,RefreshToken,AccessToken,IsDisplay,AddressId,Sort,IsFrequentlyShop,Authrized,StoreType,WishLocalId from LocalShops where LocalId = ", accountLocalId.ToString()), sQLiteConnection))
					{
						SQLiteDataAdapter sQLiteDataAdapter = new SQLiteDataAdapter(sQLiteCommand);
						DataTable dataTable = new DataTable();
						sQLiteDataAdapter.Fill(dataTable);
						foreach (DataRow row in dataTable.Rows)
						{
							int value = row.GetValue<int>("ShopId", 0);
							ShopType shopType = (ShopType)row.GetValue<byte>("ShopType", 0);
							StoreType storeType = (StoreType)row.GetValue<byte>("StoreType", 0);
							string str = row.GetString("ShopIdentity");
							// ShopId, ShopType and ShopIdentity go through the constructor. The
							// byte ShopType and StoreType columns are cast straight to their
							// enums.
							OnlineShop onlineShop = new OnlineShop(value, shopType, str)
							{
								StoreType = storeType,
								Nickname = row.GetString("Nickname"),
								RefreshToken = row.GetString("RefreshToken"),
								AccessToken = row.GetString("AccessToken"),
								Authrized = row.GetValue<bool>("Authrized", false),
								IsDisplay = row.GetValue<bool>("IsDisplay", false),
								DefaultFromAddress = new long?(row.GetValue<long>("AddressId", (long)0))
							};
							// When GetValue has no Sort value it supplies 999999.
							int num = row.GetValue<int>("Sort", 999999);
							onlineShop.Sort = num;
							onlineShop.WishLocalId = row.GetValue<int>("WishLocalId", 0);
							onlineShop.IsFrequentlyShop = row.GetValue<bool>("IsFrequentlyShop", false);
							onlineShops1.Add(onlineShop);
						}
					}
					onlineShops = onlineShops1;
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					// The failure is wrapped with a prefix message. The original stays as the
					// InnerException.
					throw new Exception(string.Concat("获取原始店铺信息错误！", exception.Message), exception);
				}
			}
			return onlineShops;
		}

		/// <summary>
		/// Merges the member's current shops with the stored rows (sourceShops) for one account
		/// inside one transaction. Each member shop is written with REPLACE, keeping display, sort,
		/// address, frequent and authorisation state from a matching stored row. Stored rows left
		/// unmatched are deleted. sourceShops is changed in place: matched entries are removed.
		/// When member.Shops is null, nothing is written and an empty list is returned.
		/// </summary>
		public List<OnlineShop> ReplaceLocalShop(MemberInfo member, List<OnlineShop> sourceShops, int localAccountId)
		{
			if (member == null)
			{
				throw new ArgumentNullException("member");
			}
			List<OnlineShop> onlineShops;
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				using (SQLiteTransaction sQLiteTransaction = sQLiteConnection.BeginTransaction())
				{
					try
					{
						List<OnlineShop> onlineShops1 = new List<OnlineShop>();
						if (member.Shops != null)
						{
							// format is the Identity of the member's own Wish entry. It is built
							// from ParentId when that is positive, otherwise from Id. Shops with
							// this identity are not written as ordinary rows below.
							string format = string.Format(Lang.WishShopFormat, (member.ParentId > 0 ? member.ParentId : member.Id));
							List<ShopInfo> list = member.Shops.ToList<ShopInfo>();
							// If any Wish shop has an identity other than format, a synthetic Wish
							// entry with id AppContext.WishLocalParentId is appended so it gets
							// its own row. Otherwise any stored row with that id is deleted.
							// Example: a list whose only Wish shop has identity equal to format
							// takes the delete branch.
							if (list.Contains((ShopInfo s) => {
								if (s.ShopType != ShopType.Wish)
								{
									return false;
								}
								return s.Identity != format;
							}))
							{
								list.Add(new ShopInfo(Guid.NewGuid(), AppContext.WishLocalParentId, member.Id, Lang.WishTitle, ShopType.Wish, true, null, Lang.WishTitle, null, null, null, ShopSite.eTrade, false));
							}
							else
							{
								this.DeleteLocalShopById(sQLiteTransaction, AppContext.WishLocalParentId, localAccountId);
							}
							foreach (ShopInfo sourceShop in list)
							{
								// The shop matching format gets no LocalShops row and is left out
								// of the returned list. Its LocalShopDBs rows are moved to
								// WishLocalParentId instead.
								if (sourceShop.Identity == format)
								{
									this.UpdateWishShopDbId(sQLiteTransaction, sourceShop.Id);
								}
								else
								{
									// The stored row is matched by ShopId. Without a match, the
									// shop gets defaults: hidden when its source is DownloadAPI
									// and shown otherwise, Sort 9999, not frequent, and
									// WishLocalId equal to its own id.
									OnlineShop onlineShop = sourceShops.FirstOrDefault((OnlineShop s) => s.ShopId == sourceShop.Id);
									OnlineShop onlineShop1 = null;
									if (onlineShop == null)
									{
										onlineShop1 = new OnlineShop(sourceShop.Id, sourceShop.ShopType, sourceShop.Identity)
										{
											Nickname = sourceShop.Nickname,
											DisplayName = sourceShop.MoreInfo,
											StoreType = sourceShop.StoreType,
											IsDisplay = (sourceShop.ShopSource == API.Contract.Enum.ShopSource.DownloadAPI ? false : true),
											IsFrequentlyShop = false,
											WishLocalId = sourceShop.Id,
											Sort = 9999
										};
									}
									else
									{
										// With a match, user choices are carried over.
										// SettingString comes from getShopSetting, which prefers
										// the settings file and seeds that file from the
										// ShopSetting column when it is missing.
										onlineShop1 = new OnlineShop(sourceShop.Id, sourceShop.ShopType, sourceShop.Identity)
										{
											StoreType = sourceShop.StoreType,
											Nickname = sourceShop.Nickname,
											DisplayName = sourceShop.MoreInfo,
											IsDisplay = onlineShop.IsDisplay,
											IsFrequentlyShop = onlineShop.IsFrequentlyShop,
											Authrized = onlineShop.Authrized,
											Sort = onlineShop.Sort,
											DefaultFromAddress = onlineShop.DefaultFromAddress,
											WishLocalId = onlineShop.WishLocalId,
											SettingString = this.getShopSetting(localAccountId, onlineShop)
										};
										// Without sharing, a stored shop not yet marked authorised
										// becomes authorised if a non-blank AccessToken was stored
										// for it.
										if (!member.IsEnableShare && !onlineShop.Authrized)
										{
											onlineShop1.Authrized = !string.IsNullOrWhiteSpace(onlineShop.AccessToken);
										}
										// Removing the match leaves sourceShops holding only
										// stored rows with no counterpart in the member's list.
										// The loop after this one deletes those.
										sourceShops.Remove(onlineShop);
									}
									// With sharing, the member's current AccessToken decides
									// authorisation for both new and matched shops, overriding the
									// values set above.
									if (member.IsEnableShare)
									{
										onlineShop1.Authrized = !string.IsNullOrWhiteSpace(sourceShop.AccessToken);
									}
									// If this row conflicts with a stored one on a unique key of
									// the table, SQLite's REPLACE deletes the old row first.
									// Columns not listed here, such as RefreshToken, AccessToken
									// and ShopSetting, then take their defaults.
									using (SQLiteCommand sQLiteCommand = new SQLiteCommand("replace into LocalShops (LocalId,ShopId,ShopIdentity,ShopType,Nickname,IsDisplay,AddressId,Sort,IsFrequentlyShop,Authrized,StoreType,WishLocalId) values (@LocalId,@ShopId,@ShopIdentity,@ShopType,@Nickname,@IsDisplay,@AddressId,@Sort,@IsFrequentlyShop,@Authrized,@StoreType,@WishLocalId);", sQLiteTransaction.Connection, sQLiteTransaction))
									{
										sQLiteCommand.Parameters.AddWithValue("@LocalId", localAccountId);
										sQLiteCommand.Parameters.AddWithValue("@ShopId", onlineShop1.ShopId);
										sQLiteCommand.Parameters.AddWithValue("@ShopIdentity", SqliteHelper.ToSqlParamterValue(onlineShop1.ShopIdentity));
										sQLiteCommand.Parameters.AddWithValue("@ShopType", (byte)onlineShop1.ShopType);
										sQLiteCommand.Parameters.AddWithValue("@Nickname", SqliteHelper.ToSqlParamterValue(onlineShop1.Nickname));
										sQLiteCommand.Parameters.AddWithValue("@IsDisplay", onlineShop1.IsDisplay);
										sQLiteCommand.Parameters.AddWithValue("@AddressId", SqliteHelper.ToSqlParamterValue(onlineShop1.DefaultFromAddress));
										sQLiteCommand.Parameters.AddWithValue("@Sort", onlineShop1.Sort);
										sQLiteCommand.Parameters.AddWithValue("@IsFrequentlyShop", onlineShop1.IsFrequentlyShop);
										sQLiteCommand.Parameters.AddWithValue("@Authrized", onlineShop1.Authrized);
										sQLiteCommand.Parameters.AddWithValue("@StoreType", onlineShop1.StoreType);
										sQLiteCommand.Parameters.AddWithValue("@WishLocalId", onlineShop1.WishLocalId);
										sQLiteCommand.ExecuteNonQuery();
									}
									onlineShops1.Add(onlineShop1);
								}
							}
							// This loop sits inside the member.Shops null check, so a null shop
							// list deletes nothing.
							foreach (OnlineShop sourceShop1 in sourceShops)
							{
								using (SQLiteCommand sQLiteCommand1 = new SQLiteCommand("delete from LocalShops where LocalId = @LocalId and ShopId = @ShopId;", sQLiteTransaction.Connection, sQLiteTransaction))
								{
									sQLiteCommand1.Parameters.AddWithValue("@LocalId", localAccountId);
									sQLiteCommand1.Parameters.AddWithValue("@ShopId", sourceShop1.ShopId);
									sQLiteCommand1.ExecuteNonQuery();
								}
							}
						}
						// The REPLACE and DELETE commands above are bound to this transaction, so
						// they become visible together when it commits.
						sQLiteTransaction.Commit();
						onlineShops = onlineShops1;
					}
					catch (Exception exception1)
					{
						Exception exception = exception1;
						// The rollback runs before the message is shown. The exception is then
						// wrapped with a prefix message.
						sQLiteTransaction.Rollback();
						StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
						throw new Exception(string.Concat("修改or添加本地店铺数据,", exception.Message), exception);
					}
					finally
					{
						sQLiteConnection.Close();
					}
				}
			}
			return onlineShops;
		}

		/// <summary>
		/// Moves a shop's LocalShopDBs rows to AppContext.WishLocalParentId unless that id already
		/// has rows. Returns true when rows already existed under the target or when the update
		/// changed any row. Example: target empty and oldShopId with no rows gives false.
		/// </summary>
		private bool UpdateWishShopDbId(SQLiteTransaction transaction, int oldShopId)
		{
			bool count = false;
			// Rows already under the target id take priority: when the count is above zero, the
			// update is skipped and true is returned at once.
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(string.Format("select count(*) from LocalShopDBs where ShopId={0}", AppContext.WishLocalParentId), transaction.Connection))
			{
				count = (Convert.ToInt32(sQLiteCommand.ExecuteScalar()) > 0 ? true : false);
			}
			bool flag = false;
			if (!count)
			{
				using (SQLiteCommand sQLiteCommand1 = new SQLiteCommand(string.Format("Update LocalShopDBs set ShopId={0} where ShopId={1}", AppContext.WishLocalParentId, oldShopId), transaction.Connection))
				{
					flag = (sQLiteCommand1.ExecuteNonQuery() > 0 ? true : false);
				}
			}
			else
			{
				return count;
			}
			return flag;
		}

		/// <summary>
		/// Returns the shop's settings text from ShopSettingPath/ShopId.txt when that file exists.
		/// Otherwise it reads the ShopSetting column for this account and shop, writes the value to
		/// that file, and returns it. It returns null when the query yields null. After the first
		/// read, the file takes priority over the column.
		/// </summary>
		private string getShopSetting(int localId, OnlineShop shop)
		{
			// ShopSettingPath creates the folder if needed, so the WriteAllText below has a
			// directory to write into.
			string str = Path.Combine(this.ShopSettingPath(localId, shop), string.Concat(shop.ShopId.ToString(), ".txt"));
			if (File.Exists(str))
			{
				return File.ReadAllText(str);
			}
			using (SQLiteConnection userDB = new SQLiteConnection(Connections.MainDB))
			{
				userDB.Open();
				try
				{
					object obj = SqliteHelper.ExecuteScalar(userDB, CommandType.Text, string.Format("select ShopSetting from LocalShops where LocalId ={0} and ShopId={1}", localId, shop.ShopId), new SQLiteParameter[0]);
					if (obj != null)
					{
						File.WriteAllText(str, obj.ToString());
						return obj.ToString();
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, userDB.ConnectionString);
					// The bare throw passes the original exception up without wrapping it.
					throw;
				}
			}
			return null;
		}

		/// <summary>
		/// Deletes the listed shops' rows for one account, one statement per shop on a shared
		/// connection without a transaction. A failure midway leaves the earlier deletions in
		/// place. An empty list returns without opening a connection, and a null list throws from
		/// Any.
		/// </summary>
		public void DeleteLocalShop(List<OnlineShop> sourceShop, int localAccountId)
		{
			if (sourceShop.Any<OnlineShop>())
			{
				using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
				{
					sQLiteConnection.Open();
					try
					{
						foreach (OnlineShop onlineShop in sourceShop)
						{
							using (SQLiteCommand sQLiteCommand = new SQLiteCommand("delete from LocalShops where LocalId = @LocalId and ShopId = @ShopId;", sQLiteConnection))
							{
								sQLiteCommand.Parameters.AddWithValue("@LocalId", localAccountId);
								sQLiteCommand.Parameters.AddWithValue("@ShopId", onlineShop.ShopId);
								sQLiteCommand.ExecuteNonQuery();
							}
						}
					}
					catch (Exception exception1)
					{
						Exception exception = exception1;
						StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
						throw new Exception(string.Concat("删除本地店铺数据出错,", exception.Message), exception);
					}
				}
			}
		}

		/// <summary>
		/// Deletes one shop row for the account on the transaction's connection. Errors are shown
		/// and wrapped with the same prefix message that DeleteLocalShop uses.
		/// </summary>
		private void DeleteLocalShopById(SQLiteTransaction transaction, int shopId, int localAccountId)
		{
			try
			{
				using (SQLiteCommand sQLiteCommand = new SQLiteCommand("delete from LocalShops where LocalId = @LocalId and ShopId = @ShopId;", transaction.Connection))
				{
					sQLiteCommand.Parameters.AddWithValue("@LocalId", localAccountId);
					sQLiteCommand.Parameters.AddWithValue("@ShopId", shopId);
					sQLiteCommand.ExecuteNonQuery();
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				StaticConfiguration.DatabaseShowMessage(exception.Message, transaction.Connection.ConnectionString);
				throw new Exception(string.Concat("删除本地店铺数据出错,", exception.Message), exception);
			}
		}

		/// <summary>
		/// Attaches stored database locations to newShops. In one batch it reads all LocalShopDBS
		/// rows and this account's shop ids. For each distinct id also present in newShops, it
		/// stores every matching database row in that shop's Databases, keyed by DatabaseType.
		/// Returns newShops as an array; shops without a stored id are returned unchanged.
		/// </summary>
		public OnlineShop[] GetLocalShops(int localAccountId, List<OnlineShop> newShops)
		{
			OnlineShop[] array;
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.Append("select ShopId,DBType,DBPath,DBPassword,DBVersion from LocalShopDBS;");
					stringBuilder.Append("select ShopId from LocalShops  where LocalId=@LocalId;");
					// The two SELECTs return as Tables[0] (every database row) and Tables[1] (this
					// account's shop ids) of one DataSet. @LocalId binds only the second SELECT.
					using (DataSet dataSet = SqliteHelper.ExecuteDataSet(sQLiteConnection, CommandType.Text, stringBuilder.ToString(), new SQLiteParameter[] { new SQLiteParameter("@LocalId", localAccountId) }))
					{
						using (DataTable item = dataSet.Tables[0])
						{
							using (DataTable tables = dataSet.Tables[1])
							{
								// Repeated ids are skipped so each shop is filled once.
								List<int> nums = new List<int>();
								foreach (DataRow row in tables.Rows)
								{
									int num = ConvertExt.ToInt32(row["ShopId"], 0);
									if (nums.Contains(num))
									{
										continue;
									}
									nums.Add(num);
								}
								if (nums.Any<int>())
								{
									foreach (int num1 in nums)
									{
										// Stored ids with no object in newShops are ignored.
										OnlineShop onlineShop = newShops.FirstOrDefault((OnlineShop s) => s.ShopId == num1);
										if (onlineShop == null)
										{
											continue;
										}
										// DataTable.Select filters in memory. For example,
										// ShopId=12 picks the rows of shop 12.
										DataRow[] dataRowArray = item.Select(string.Concat("ShopId=", num1.ToString()));
										for (int i = 0; i < dataRowArray.Length; i++)
										{
											DataRow dataRow = dataRowArray[i];
											DatabaseType value = (DatabaseType)dataRow.GetValue<byte>("DBType", 0);
											// Indexing by type means a later row of the same
											// DatabaseType replaces an earlier one. DBVersion is
											// passed through with a fallback of 0.
											onlineShop.Databases[value] = new DatabaseInfo(dataRow.GetString("DBPath"), dataRow.GetString("DBPassword"), false, dataRow.GetValue<int>("DBVersion", 0));
										}
									}
								}
								array = newShops.ToArray();
							}
						}
						return array;
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw new Exception(string.Concat("获取本地店铺信息出错,", exception.Message), exception);
				}
			}
		}

		/// <summary>
		/// Records systemId as LocalSystemId in LocalConfiguration. When a different non-blank id
		/// was stored before, it first clears every account password and the tokens and
		/// authorisation of all ShopType 1 shops. The comparison ignores case. All statements share
		/// one transaction, so a failure leaves passwords, tokens and the stored id as they were.
		/// </summary>
		public void ChcekSystem(string systemId)
		{
			using (SQLiteConnection userDB = new SQLiteConnection(Connections.MainDB))
			{
				userDB.Open();
				using (SQLiteTransaction sQLiteTransaction = userDB.BeginTransaction())
				{
					try
					{
						string connection = null;
						using (SQLiteCommand sQLiteCommand = new SQLiteCommand("select [Value] from LocalConfiguration where [Key] ='LocalSystemId'", userDB, sQLiteTransaction))
						{
							// The as-cast gives null when there is no row or the value is not
							// text. The blank check below treats that as no previous system, so
							// nothing is cleared.
							connection = sQLiteCommand.ExecuteScalar() as string;
						}
						if (!string.IsNullOrWhiteSpace(connection) && string.Compare(connection, systemId, true) != 0)
						{
							using (SQLiteCommand sQLiteCommand1 = new SQLiteCommand("update LocalAccounts set AccountPassword = null;", userDB, sQLiteTransaction))
							{
								sQLiteCommand1.ExecuteNonQuery();
							}
							using (SQLiteCommand sQLiteCommand2 = new SQLiteCommand("update LocalShops set [RefreshToken] = null, [AccessToken] = null,[Authrized]='false' where [ShopType] = 1;", userDB, sQLiteTransaction))
							{
								sQLiteCommand2.ExecuteNonQuery();
							}
						}
						// This write runs on every call, so CreateTime is refreshed even when the
						// id is unchanged.
						using (SQLiteCommand sQLiteCommand3 = new SQLiteCommand("replace into LocalConfiguration ([Key],[Value],[CreateTime]) values ('LocalSystemId', @Value, @CreateTime);", userDB, sQLiteTransaction))
						{
							sQLiteCommand3.Parameters.AddWithValue("@Value", SqliteHelper.ToSqlParamterValue(systemId));
							sQLiteCommand3.Parameters.AddWithValue("@CreateTime", DateTime.Now);
							sQLiteCommand3.ExecuteNonQuery();
						}
						sQLiteTransaction.Commit();
					}
					catch (Exception exception1)
					{
						Exception exception = exception1;
						// Rolling back before the message keeps the cleared passwords and tokens
						// from being kept on failure.
						sQLiteTransaction.Rollback();
						StaticConfiguration.DatabaseShowMessage(exception.Message, userDB.ConnectionString);
						throw;
					}
					finally
					{
						userDB.Close();
					}
				}
			}
		}

		/// <summary>
		/// Marks one shop of an account unauthorised and clears both tokens. Returns whether a row
		/// matched. It runs through DatabaseInfo.UserDB's connection string rather than
		/// Connections.MainDB, and it leaves the OnlineShop object unchanged.
		/// </summary>
		public bool DeauthorizeShop(int localId, OnlineShop shop)
		{
			if (localId <= 0)
			{
				throw new ArgumentNullException("localId");
			}
			if (shop == null)
			{
				throw new ArgumentNullException("shop");
			}
			bool flag = false;
			bool result;
			try
			{
				string format = string.Format("update LocalShops set Authrized='false',[RefreshToken] = null, [AccessToken] = null where [LocalId] = {0} and [ShopId] = {1};", localId, shop.ShopId);
				string connectionString = DatabaseInfo.UserDB.ConnectionString;
				int num = SqliteHelper.ExecuteNonQuery(connectionString, CommandType.Text, format, new SQLiteParameter[0]);
				flag = (num > 0);
				result = flag;
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				StaticConfiguration.DatabaseShowMessage(exception.Message, DatabaseInfo.UserDB.ConnectionString);
				throw;
			}
			return result;
		}

		/// <summary>
		/// Fills shop.Databases from LocalShopDBS for its ShopId on the caller's open connection,
		/// one entry per DatabaseType, with later rows replacing earlier ones. Unlike
		/// GetLocalShops, it passes only path and password to DatabaseInfo.
		/// </summary>
		private static void GetShopDBs(SQLiteConnection connection, OnlineShop shop)
		{
			if (shop == null)
			{
				throw new ArgumentNullException("shop");
			}
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(string.Concat("select ShopId,DBType,DBPath,DBPassword from LocalShopDBS where [ShopId] = ", shop.ShopId.ToString()), connection))
			{
				SQLiteDataAdapter sQLiteDataAdapter = new SQLiteDataAdapter(sQLiteCommand);
				DataTable dataTable = new DataTable();
				sQLiteDataAdapter.Fill(dataTable);
				foreach (DataRow row in dataTable.Rows)
				{
					DatabaseType value = (DatabaseType)row.GetValue<byte>("DBType", 0);
					shop.Databases[value] = new DatabaseInfo(row.GetString("DBPath"), row.GetString("DBPassword"));
				}
			}
		}

		/// <summary>
		/// Writes one database location for a shop with REPLACE and returns true when the statement
		/// reports a change. shop.Databases is not updated here; GetLocalShops or AddShop load it
		/// from the table.
		/// </summary>
		public bool UpdateShopDB(OnlineShop shop, DatabaseType dbType, DatabaseInfo dbValue, int dbVersion)
		{
			bool flag;
			if (shop == null)
			{
				throw new ArgumentNullException("shop");
			}
			if (dbValue == null)
			{
				throw new ArgumentNullException("dbValue");
			}
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand("replace into LocalShopDBS(ShopId,DBType,DBPath,DBPassword,DBVersion) values (@ShopId,@DBType,@DBPath,@DBPassword,@DBVersion);", sQLiteConnection))
					{
						sQLiteCommand.Parameters.AddWithValue("@ShopId", shop.ShopId);
						sQLiteCommand.Parameters.AddWithValue("@DBType", (byte)dbType);
						sQLiteCommand.Parameters.AddWithValue("@DBPath", dbValue.FilePath);
						sQLiteCommand.Parameters.AddWithValue("@DBPassword", dbValue.Password);
						sQLiteCommand.Parameters.AddWithValue("@DBVersion", dbVersion);
						flag = (sQLiteCommand.ExecuteNonQuery() > 0);
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw;
				}
				finally
				{
					sQLiteConnection.Close();
				}
			}
			return flag;
		}

		/// <summary>
		/// Copies shop.IsDisplay and shop.Authrized into the account's row. Tokens are not written.
		/// Returns false when no row matches localId and ShopId.
		/// </summary>
		public bool UpdateShopForToken(int localId, OnlineShop shop)
		{
			if (localId <= 0)
			{
				throw new ArgumentNullException("localId");
			}
			if (shop == null)
			{
				throw new ArgumentNullException("shop");
			}
			bool flag;
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand("update LocalShops set IsDisplay = @IsDisplay,Authrized=@Authrized where LocalId = @LocalId and ShopId = @ShopId;", sQLiteConnection))
					{
						sQLiteCommand.Parameters.AddWithValue("@LocalId", localId);
						sQLiteCommand.Parameters.AddWithValue("@ShopId", shop.ShopId);
						sQLiteCommand.Parameters.AddWithValue("@Authrized", shop.Authrized);
						sQLiteCommand.Parameters.AddWithValue("@IsDisplay", shop.IsDisplay);
						flag = (sQLiteCommand.ExecuteNonQuery() > 0);
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw;
				}
				finally
				{
					sQLiteConnection.Close();
				}
			}
			return flag;
		}

		/// <summary>
		/// Writes the display flag, sort value and frequent flag. They are copied onto shop only
		/// when a row was updated, so a missing row leaves the object unchanged and returns false.
		/// </summary>
		public bool UpdateShopForDisplayAndSort(int localId, OnlineShop shop, bool isDisplay, int sort, bool IsFrequentlyShop)
		{
			bool flag;
			if (localId <= 0)
			{
				throw new ArgumentNullException("localId");
			}
			if (shop == null)
			{
				throw new ArgumentNullException("shop");
			}
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand("update LocalShops set IsDisplay = @IsDisplay, [Sort] = @Sort, [IsFrequentlyShop] = @IsFrequentlyShop where LocalId = @LocalId and ShopId = @ShopId;", sQLiteConnection))
					{
						sQLiteCommand.Parameters.AddWithValue("@LocalId", localId);
						sQLiteCommand.Parameters.AddWithValue("@ShopId", shop.ShopId);
						sQLiteCommand.Parameters.AddWithValue("@IsDisplay", isDisplay);
						sQLiteCommand.Parameters.AddWithValue("@Sort", sort);
						sQLiteCommand.Parameters.AddWithValue("@IsFrequentlyShop", IsFrequentlyShop);
						if (sQLiteCommand.ExecuteNonQuery() <= 0)
						{
							flag = false;
							return flag;
						}
						else
						{
							shop.IsDisplay = isDisplay;
							shop.Sort = sort;
							shop.IsFrequentlyShop = IsFrequentlyShop;
							flag = true;
						}
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw;
				}
				finally
				{
					sQLiteConnection.Close();
				}
				return flag;
			}
		}

		/// <summary>
		/// Sets the shop's AddressId, or clears it when addressId is null. On success the int is
		/// widened to the long? that DefaultFromAddress holds, and null stays null.
		/// </summary>
		public bool UpdateShopForAddressId(int localId, OnlineShop shop, int? addressId)
		{
			bool addressIds;
			if (localId <= 0)
			{
				throw new ArgumentNullException("localId");
			}
			if (shop == null)
			{
				throw new ArgumentNullException("shop");
			}
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand("update LocalShops set AddressId = @AddressId where LocalId = @LocalId and ShopId = @ShopId;", sQLiteConnection))
					{
						sQLiteCommand.Parameters.AddWithValue("@LocalId", localId);
						sQLiteCommand.Parameters.AddWithValue("@ShopId", shop.ShopId);
						sQLiteCommand.Parameters.AddWithValue("@AddressId", SqliteHelper.ToSqlParamterValue(addressId));
						if (sQLiteCommand.ExecuteNonQuery() <= 0)
						{
							addressIds = false;
							return addressIds;
						}
						else
						{
							shop.DefaultFromAddress = (addressId.HasValue ? new long?((long)addressId.GetValueOrDefault()) : null);
							addressIds = true;
						}
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw;
				}
				finally
				{
					sQLiteConnection.Close();
				}
				return addressIds;
			}
		}

		/// <summary>
		/// Writes the nickname for one shop and copies it onto shop only when a row changed.
		/// Uniqueness is not checked here; ExistForShopNickname does that.
		/// </summary>
		public bool UpdateShopForNickname(int localId, OnlineShop shop, string nickname)
		{
			bool flag;
			if (localId <= 0)
			{
				throw new ArgumentNullException("localId");
			}
			if (shop == null)
			{
				throw new ArgumentNullException("shop");
			}
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand("update LocalShops set Nickname = @Nickname where LocalId = @LocalId and ShopId = @ShopId;", sQLiteConnection))
					{
						sQLiteCommand.Parameters.AddWithValue("@LocalId", localId);
						sQLiteCommand.Parameters.AddWithValue("@ShopId", shop.ShopId);
						sQLiteCommand.Parameters.AddWithValue("@Nickname", nickname);
						if (sQLiteCommand.ExecuteNonQuery() > 0)
						{
							shop.Nickname = nickname;
							flag = true;
							return flag;
						}
						else
						{
							flag = false;
						}
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw;
				}
				finally
				{
					sQLiteConnection.Close();
				}
				return flag;
			}
		}

		/// <summary>
		/// Builds the path GetShopDBPath(false)/localId and creates the folder when it is absent.
		/// Settings files are therefore kept per account under each shop's folder.
		/// </summary>
		private string ShopSettingPath(int localId, OnlineShop shop)
		{
			string str = Path.Combine(shop.GetShopDBPath(false), localId.ToString());
			if (!Directory.Exists(str))
			{
				Directory.CreateDirectory(str);
			}
			return str;
		}

		/// <summary>
		/// Stores the serialised setting only in the settings file. getShopSetting reads that file
		/// ahead of the ShopSetting column. A null setting writes an empty file. Always returns
		/// true, and file errors propagate without the database message.
		/// </summary>
		public bool UpdateShopForSetting(int localId, OnlineShop shop, IShopSetting setting)
		{
			if (localId <= 0)
			{
				throw new ArgumentNullException("localId");
			}
			if (shop == null)
			{
				throw new ArgumentNullException("shop");
			}
			string str = (setting == null ? null : setting.Serialization());
			File.WriteAllText(Path.Combine(this.ShopSettingPath(localId, shop), string.Concat(shop.ShopId.ToString(), ".txt")), str);
			return true;
		}

		/// <summary>
		/// Writes the full shop row, including ShopSetting, with REPLACE. It then loads the shop's
		/// database entries into shop.Databases on the same connection. Returns true whenever no
		/// exception occurs, whatever the affected row count.
		/// </summary>
		public bool AddShop(int localId, OnlineShop shop)
		{
			bool flag;
			if (localId <= 0)
			{
				throw new ArgumentNullException("localId");
			}
			if (shop == null)
			{
				throw new ArgumentNullException("shop");
			}
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand("replace into LocalShops (LocalId,ShopId,ShopIdentity,ShopType,Nickname,IsDisplay,AddressId,Sort,ShopSetting,IsFrequentlyShop,Authrized,StoreType,WishLocalId) values (@LocalId,@ShopId,@ShopIdentity,@ShopType,@Nickname,@IsDisplay,@AddressId,@Sort,@ShopSetting,@IsFrequentlyShop,@Authrized,@StoreType,@WishLocalId);", sQLiteConnection))
					{
						sQLiteCommand.Parameters.AddWithValue("@LocalId", localId);
						sQLiteCommand.Parameters.AddWithValue("@ShopId", shop.ShopId);
						sQLiteCommand.Parameters.AddWithValue("@ShopIdentity", SqliteHelper.ToSqlParamterValue(shop.ShopIdentity));
						sQLiteCommand.Parameters.AddWithValue("@ShopType", (byte)shop.ShopType);
						sQLiteCommand.Parameters.AddWithValue("@StoreType", (byte)shop.StoreType);
						sQLiteCommand.Parameters.AddWithValue("@Nickname", SqliteHelper.ToSqlParamterValue(shop.Nickname));
						sQLiteCommand.Parameters.AddWithValue("@IsDisplay", shop.IsDisplay);
						sQLiteCommand.Parameters.AddWithValue("@AddressId", SqliteHelper.ToSqlParamterValue(shop.DefaultFromAddress));
						sQLiteCommand.Parameters.AddWithValue("@Sort", shop.Sort);
						sQLiteCommand.Parameters.AddWithValue("@ShopSetting", SqliteHelper.ToSqlParamterValue(shop.SettingString));
						sQLiteCommand.Parameters.AddWithValue("@IsFrequentlyShop", shop.IsFrequentlyShop);
						sQLiteCommand.Parameters.AddWithValue("@Authrized", shop.Authrized);
						sQLiteCommand.Parameters.AddWithValue("@WishLocalId", shop.WishLocalId);
						sQLiteCommand.ExecuteNonQuery();
						AccountDAL.GetShopDBs(sQLiteConnection, shop);
						flag = true;
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw;
				}
				finally
				{
					sQLiteConnection.Close();
				}
			}
			return flag;
		}

		/// <summary>
		/// Checks whether a shop of the account already uses nickname, comparing with COLLATE
		/// NOCASE (ASCII letters only). Passing shop excludes that shop's own row; null checks all
		/// rows. Example: with shops A 'Main' and B, A renaming to 'MAIN' gives false, and B
		/// renaming to 'main' gives true.
		/// </summary>
		public bool ExistForShopNickname(int localId, OnlineShop shop, string nickname)
		{
			bool flag;
			if (localId <= 0)
			{
				throw new ArgumentNullException("localId");
			}
			if (string.IsNullOrWhiteSpace(nickname))
			{
				throw new ArgumentNullException("nickname");
			}
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = sQLiteConnection.CreateCommand())
					{
						if (shop != null)
						{
							sQLiteCommand.CommandText = "select count(1) from LocalShops where LocalId = @LocalId and ShopId <> @ShopId  and Nickname COLLATE NOCASE = @Nickname;";
							sQLiteCommand.Parameters.AddWithValue("@ShopId", shop.ShopId);
						}
						else
						{
							sQLiteCommand.CommandText = "select count(1) from LocalShops where LocalId = @LocalId and Nickname COLLATE NOCASE = @Nickname;";
						}
						sQLiteCommand.Parameters.AddWithValue("@LocalId", localId);
						sQLiteCommand.Parameters.AddWithValue("@Nickname", SqliteHelper.ToSqlParamterValue(nickname));
						flag = ConvertExt.ToInt32(sQLiteCommand.ExecuteScalar(), 0) > 0;
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw;
				}
				finally
				{
					sQLiteConnection.Close();
				}
			}
			return flag;
		}

		/// <summary>
		/// Records shopId as the account's LastShopId. Both ids must be positive. The return value
		/// says whether the account row exists.
		/// </summary>
		public bool UpdateLastShop(int localId, int shopId)
		{
			bool flag;
			if (localId <= 0)
			{
				throw new ArgumentNullException("localId");
			}
			if (shopId <= 0)
			{
				throw new ArgumentNullException("shopId");
			}
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = sQLiteConnection.CreateCommand())
					{
						sQLiteCommand.CommandText = "update LocalAccounts set LastShopId = @LastShopId where LocalId = @LocalId;";
						sQLiteCommand.Parameters.AddWithValue("@LastShopId", shopId);
						sQLiteCommand.Parameters.AddWithValue("@LocalId", localId);
						flag = sQLiteCommand.ExecuteNonQuery() > 0;
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw;
				}
				finally
				{
					sQLiteConnection.Close();
				}
			}
			return flag;
		}

		/// <summary>
		/// Replaces the stored password only where one is already stored. An account saved without
		/// its password therefore stays without one. An unknown localId is ignored without error.
		/// </summary>
		public void UpdatePassword(int localId, string newPassword)
		{
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = sQLiteConnection.CreateCommand())
					{
						sQLiteCommand.CommandText = "update LocalAccounts set AccountPassword = @AccountPassword where LocalId = @LocalId and AccountPassword is not null;";
						sQLiteCommand.Parameters.AddWithValue("@AccountPassword", SqliteHelper.ToSqlParamterValue(newPassword));
						sQLiteCommand.Parameters.AddWithValue("@LocalId", localId);
						sQLiteCommand.ExecuteNonQuery();
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw;
				}
				finally
				{
					sQLiteConnection.Close();
				}
			}
		}

		/// <summary>
		/// Unlike the other update methods, this one has no catch, so failures propagate without
		/// the database message. The finally block still closes the connection.
		/// </summary>
		public void UpdateAutomaticLogin(int localId, bool isAutomaticLogin)
		{
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = sQLiteConnection.CreateCommand())
					{
						sQLiteCommand.CommandText = "update LocalAccounts set AutomaticLogin = @AutomaticLogin where LocalId = @LocalId ;";
						sQLiteCommand.Parameters.AddWithValue("@AutomaticLogin", isAutomaticLogin);
						sQLiteCommand.Parameters.AddWithValue("@LocalId", localId);
						sQLiteCommand.ExecuteNonQuery();
					}
				}
				finally
				{
					sQLiteConnection.Close();
				}
			}
		}

		/// <summary>
		/// Inserts one row per call with the current time. Viewing a notice twice stores two rows,
		/// which GetLookRecord collapses when reading.
		/// </summary>
		public bool SaveLookRecord(int noticeId)
		{
			bool flag;
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					using (SQLiteCommand sQLiteCommand = sQLiteConnection.CreateCommand())
					{
						sQLiteCommand.CommandText = "insert into LookNoticeRecord(NoticeId,LookTime) values(@NoticeId,@LookTime);";
						sQLiteCommand.Parameters.AddWithValue("@NoticeId", noticeId);
						sQLiteCommand.Parameters.AddWithValue("@LookTime", DateTime.Now);
						flag = sQLiteCommand.ExecuteNonQuery() > 0;
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw;
				}
				finally
				{
					sQLiteConnection.Close();
				}
			}
			return flag;
		}

		/// <summary>
		/// Returns the distinct NoticeIds in first-seen order. A row without a usable NoticeId
		/// contributes the fallback 0.
		/// </summary>
		public List<int> GetLookRecord()
		{
			List<int> nums;
			using (SQLiteConnection sQLiteConnection = new SQLiteConnection(Connections.MainDB))
			{
				sQLiteConnection.Open();
				try
				{
					List<int> nums1 = new List<int>();
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand("select * from LookNoticeRecord", sQLiteConnection))
					{
						SQLiteDataAdapter sQLiteDataAdapter = new SQLiteDataAdapter(sQLiteCommand);
						DataTable dataTable = new DataTable();
						sQLiteDataAdapter.Fill(dataTable);
						foreach (DataRow row in dataTable.Rows)
						{
							int value = row.GetValue<int>("NoticeId", 0);
							// The linear Contains check keeps the first occurrence of each id and
							// skips the rest.
							if (nums1.Contains(value))
							{
								continue;
							}
							nums1.Add(value);
						}
					}
					nums = nums1;
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					StaticConfiguration.DatabaseShowMessage(exception.Message, sQLiteConnection.ConnectionString);
					throw new Exception(string.Concat("获取原始店铺信息错误！", exception.Message), exception);
				}
			}
			return nums;
		}
	}
}
