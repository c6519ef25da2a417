// Stand-in for the Outlook interop assembly (Microsoft.Office.Interop.Outlook, part of a COM host
// program that is not served as a package). It holds only the members the IO station configurator
// calls to prepare a quotation e-mail, so that code compiles; it has no behaviour of its own. Its
// interfaces have no COM identity: to reach Outlook on Windows, the IO station configurator is built against the real one.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlAttachmentType
    {
        olByValue = 1
    }

    public interface Application
    {
        object CreateItem(OlItemType ItemType);
    }

    public interface MailItem
    {
        string Subject { get; set; }
        string To { get; set; }
        string HTMLBody { get; set; }
        Attachments Attachments { get; }
        void Display(object Modal = null);
    }

    public interface Attachments
    {
        Attachment Add(object Source, object Type, object Position, object DisplayName);
    }

    public interface Attachment
    {
    }
}
