/*
 * Stores email accounts through the serializer base class under Email/Accounts in the executable
 * folder, with one instance created by the static constructor, and builds a Sender from an
 * account's host, name, address, password, SSL flag and port.
 */
using System.IO;
using JSON.GTA.Entity;
using JSON.Email;
using JSON.GTA.API.Contract;

namespace JSON.GTA.BLL
{
  public class EmailAccountBLL:SerializerBaseBLL<EmailAccount>
  {
    public static EmailAccountBLL Instance { get; private set; }
    static EmailAccountBLL()
    {
      Instance = new EmailAccountBLL();
    }
    private EmailAccountBLL() { }
    protected override string GetDirectoryPath()
    {
      return Path.Combine(AppUtility.ExecPath, "Email", "Accounts");
    }

    public Sender GetSender(EmailAccount account)
    {
      return new Sender(account.Host, account.DisplayName, account.Email, account.Password, account.IsSSL, account.Prot);
    }
  }
}
