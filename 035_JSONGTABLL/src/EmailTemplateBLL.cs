/*
 * Stores email templates through the serializer base class under Email/Templates in the executable
 * folder, with one instance created by the static constructor.
 */
using System.IO;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.BLL
{
  public class EmailTemplateBLL: SerializerBaseBLL<EmailTemplate>
  {
    public static EmailTemplateBLL Instance { get; private set; }
    static EmailTemplateBLL()
    {
      Instance = new EmailTemplateBLL();
    }

    protected override string GetDirectoryPath()
    {
      return Path.Combine(AppUtility.ExecPath, "Email", "Templates");
    }
  }
}
